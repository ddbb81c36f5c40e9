using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Platform;
using Seltarel.Base.Helpers;
using Seltarel.FX;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// Starts the app as the example does: the stand-in platform, the portal stand-in on a free
    /// loopback port serving a copy of the sample data, and a fresh data folder for each start.
    /// </summary>
    public static class TestApp
    {
        static readonly object Gate = new object();
        static Process _portal;

        public static string Address { get; private set; }
        public static string DataFile { get; private set; }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>
        /// The portal's data, as the test changes it; written back with SaveData.
        /// </summary>
        public static JsonObject LoadData() => JsonNode.Parse(File.ReadAllText(DataFile)).AsObject();

        public static void SaveData(JsonObject data) => File.WriteAllText(DataFile, data.ToJsonString());

        public static JsonObject Row(JsonObject data, string table, string key, string id) =>
            data[table].AsArray().Select(r => r.AsObject()).First(r => (string)r[key] == id);

        static void StartPortal()
        {
            lock (Gate)
            {
                if (_portal != null)
                    return;
                StandInPlatform.Init();
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Address = $"http://127.0.0.1:{port}/";
                DataFile = Path.Combine(Path.GetTempPath(), $"portal-data-{port}.json");
                var server = Directory.GetFiles(Path.Combine(RepoRoot, "stubs", "PortalServer", "bin"), "PortalServer.dll", SearchOption.AllDirectories)
                    .OrderByDescending(File.GetLastWriteTimeUtc).First();
                var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
                foreach (var arg in new[] { server, "--urls", Address.TrimEnd('/'), "--data", DataFile })
                    start.ArgumentList.Add(arg);
                File.Copy(Path.Combine(RepoRoot, "stubs", "PortalServer", "sample-data.json"), DataFile, true);
                _portal = Process.Start(start);
                _portal.BeginOutputReadLine();
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => _portal.Kill(true);
                using (var client = new HttpClient())
                {
                    for (var i = 0; i < 100; i++)
                    {
                        try
                        {
                            client.PostAsync(Address + "api/Rate", null).Wait();
                            return;
                        }
                        catch (AggregateException)
                        {
                            Task.Delay(100).Wait();
                        }
                    }
                }
                throw new InvalidOperationException("The portal stand-in did not start.");
            }
        }

        /// <summary>
        /// Points the app at a new empty data folder and the portal stand-in, with the sample data
        /// as shipped, as a first start on a new phone.
        /// </summary>
        public static void FreshDevice()
        {
            StartPortal();
            File.Copy(Path.Combine(RepoRoot, "stubs", "PortalServer", "sample-data.json"), DataFile, true);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("seltarel-").FullName);
            Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", null);
            Settings.PortalBaseAddress = Address;
        }

        /// <summary>
        /// Runs a test on the stand-in platform's main thread, as the app runs on a phone's.
        /// </summary>
        public static void Run(Func<Task> test) => StandInPlatform.Run(test);

        /// <summary>
        /// Starts the app on the current device as the example does, and waits for home to load.
        /// </summary>
        public static async Task<App> Start()
        {
            var app = new App();
            app.SendStart();
            await Idle(app);
            return app;
        }

        public static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        public static Pages.MasterDetailPage Root(App app) => (Pages.MasterDetailPage)app.MainPage;

        public static Page CurrentPage(App app) => ((NavigationPage)Root(app).Detail).CurrentPage;

        /// <summary>
        /// Waits for the current page's model to finish loading.
        /// </summary>
        public static async Task Idle(App app)
        {
            await Task.Delay(300);
            for (var waited = 0; waited < 20000; waited += 50)
            {
                var model = CurrentPage(app).BindingContext;
                if (!(model?.GetType().GetProperty("IsBusy")?.GetValue(model) is true))
                    return;
                await Task.Delay(50);
            }
            throw new TimeoutException("The page stayed busy.");
        }

        public static async Task<T> Until<T>(Func<T> value, Func<T, bool> done)
        {
            for (var waited = 0; waited < 20000; waited += 50)
            {
                var result = value();
                if (done(result))
                    return result;
                await Task.Delay(50);
            }
            throw new TimeoutException("The awaited state never came.");
        }
    }
}
