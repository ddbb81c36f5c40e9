// The start: plays the phone's part for the app on the stand-in platform, creates the real App
// against the portal address given as its argument, and prints what the current screen shows.
// Each line read from standard input is a user's gesture on that screen:
//   menu (open the menu), tap N, row N, pin N, type TEXT, day YYYY-MM-DD, refresh (pull the
//   list down), back.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Platform;
using Seltarel.Base.Helpers;
using Seltarel.FX;
using Xamarin.Forms;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StandInPlatform.Run(() => Start(args));
        }

        static async Task Start(string[] args)
        {
            if (args.Length > 0)
                Settings.PortalBaseAddress = args[0];

            var app = new App();
            app.SendStart();
            var root = (Xamarin.Forms.MasterDetailPage)app.MainPage;

            var screen = await Show(root);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var argument = words.Length > 1 ? words[1] : "";
                var page = Screen.CurrentPage(root);
                try
                {
                    switch (words[0])
                    {
                        case "menu":
                            root.IsPresented = true;
                            break;
                        case "tap":
                            screen.Taps[int.Parse(argument) - 1]();
                            break;
                        case "row":
                            screen.Rows[int.Parse(argument) - 1]();
                            break;
                        case "pin":
                            screen.Pins[int.Parse(argument) - 1].SendTap();
                            break;
                        case "type":
                            page.FindByName<ListView>("listView").HeaderElement.LogicalChildren
                                .SelectMany(Descendants).OfType<Entry>().First().Text = argument;
                            break;
                        case "day":
                            page.FindByName<ListView>("listView").HeaderElement.LogicalChildren
                                .SelectMany(Descendants).OfType<XamForms.Controls.Calendar>().First()
                                .SelectDate(DateTime.ParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                            break;
                        case "refresh":
                            page.FindByName<ListView>("listView").SendRefreshing();
                            break;
                        case "back":
                            await ((NavigationPage)root.Detail).PopAsync();
                            break;
                        default:
                            Console.WriteLine("gestures: menu, tap N, row N, pin N, type TEXT, day YYYY-MM-DD, refresh, back");
                            continue;
                    }
                }
                catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException || e is InvalidOperationException
                    || e is NullReferenceException)
                {
                    Console.WriteLine($"no such thing on this screen: {line}");
                    continue;
                }
                screen = await Show(root);
            }
        }

        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
        }

        /// <summary>
        /// Waits until the current page's model is no longer busy, then prints the screen.
        /// </summary>
        static async Task<Screen> Show(Page root)
        {
            for (var waited = 0; waited < 20000; waited += 100)
            {
                await Task.Delay(100);
                var model = Screen.CurrentPage(root).BindingContext;
                if (!(model?.GetType().GetProperty("IsBusy")?.GetValue(model) is true) && waited >= 300)
                    break;
            }
            var screen = Screen.Read(Screen.CurrentPage(root));
            Console.Write(screen);
            return screen;
        }
    }
}
