// Phone platform stand-in for Xamarin.Forms 5.0.0.2662: sets up Device and DependencyService so pages, navigation and timers work with no phone.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public static class StandInPlatform
    {
        private static readonly object InitLock = new object();
        private static bool _initialized;

        // What Device.RuntimePlatform reports; "Android" so the app takes its Android branches as on a phone.
        public static string RuntimePlatform { get; set; } = Device.Android;

        // Every URI passed to Device.OpenUri, oldest first. Lock on the list to read it while other threads may open URIs.
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void Init()
        {
            lock (InitLock)
            {
                if (_initialized)
                {
                    return;
                }

                Device.PlatformServices = new StandInPlatformServices();
                Device.Info = new StandInDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, StandInSystemResourcesProvider>();

                _initialized = true;
            }
        }

        // Runs main on this thread as the phone's main thread: awaits inside it, and main-thread calls
        // from other threads, come back to this thread one at a time until main's task ends.
        public static void Run(Func<Task> main)
        {
            Init();
            StandInMainThread.Run(main);
        }

        internal static void RecordOpenedUri(Uri uri)
        {
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }
        }
    }
}
