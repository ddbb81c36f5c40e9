// Phone platform stand-in for Xamarin.Forms 5.0.0.2662: the services Xamarin.Forms asks of a platform, run in-process with no UI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    internal sealed class StandInPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        // Timers started by StartTimer, kept here so they are not collected while they run.
        private static readonly HashSet<Timer> RunningTimers = new HashSet<Timer>();

        public bool IsInvokeRequired => StandInMainThread.Current != null && !StandInMainThread.Current.IsCurrentThread;

        public string RuntimePlatform => StandInPlatform.RuntimePlatform;

        /// <summary>
        /// Always Light here, whatever the phone's system theme would be.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (StandInMainThread.Current == null)
            {
                action();
            }
            else
            {
                StandInMainThread.Current.Post(_ => action(), null);
            }
        }

        public Ticker CreateTicker()
        {
            return new StandInTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var builder = new StringBuilder(bytes.Length * 2);
                foreach (var b in bytes)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return NamedSizeValue(size);
        }

        internal static double NamedSizeValue(NamedSize size)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 12;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 14;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// Every view measures 100 by 40 here, whatever its content or constraints, whereas a phone
        /// measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 40));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new StandInStorage();
        }

        /// <summary>
        /// Nothing is opened as it would be on a phone; the URI is only printed and added to
        /// StandInPlatform.OpenedUris.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.Out.WriteLine("Open URI: " + uri.OriginalString);
            StandInPlatform.RecordOpenedUri(uri);
        }

        public void QuitApplication()
        {
        }

        // Runs the callback on the main thread and waits for it.
        private bool Invoke(Func<bool> callback)
        {
            if (StandInMainThread.Current == null)
            {
                return callback();
            }

            var result = new TaskCompletionSource<bool>();
            StandInMainThread.Current.Post(_ =>
            {
                try
                {
                    result.SetResult(callback());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            }, null);
            return result.Task.GetAwaiter().GetResult();
        }

        // Calls the callback after each interval, on a pool thread, for as long as it returns true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                var again = false;
                try
                {
                    again = Invoke(callback);
                }
                finally
                {
                    if (again)
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        lock (RunningTimers)
                        {
                            RunningTimers.Remove(timer);
                        }

                        timer.Dispose();
                    }
                }
            });

            lock (RunningTimers)
            {
                RunningTimers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }
}
