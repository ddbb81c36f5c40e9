// Stand-in for the Plugin.Settings package: the static entry point, only the members this app calls, written from its callers.
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }
}
