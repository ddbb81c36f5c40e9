using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Seltarel.Base.Helpers
{
    /// <summary>
    /// The app's stored settings, kept by Plugin.Settings between starts.
    /// </summary>
    public static class Settings
    {
        static ISettings AppSettings => CrossSettings.Current;

        public static Guid DeviceId
        {
            get => AppSettings.GetValueOrDefault(nameof(DeviceId), Guid.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DeviceId), value);
        }

        public static string CurrentAssemblyVersion
        {
            get => AppSettings.GetValueOrDefault(nameof(CurrentAssemblyVersion), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CurrentAssemblyVersion), value);
        }

        public static DateTime LastUpdatedDate
        {
            get => AppSettings.GetValueOrDefault(nameof(LastUpdatedDate), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastUpdatedDate), value);
        }

        /// <summary>
        /// The portal web service's base address; the host that starts the app sets it.
        /// </summary>
        public static string PortalBaseAddress
        {
            get => AppSettings.GetValueOrDefault(nameof(PortalBaseAddress), "http://portal.invalid/");
            set => AppSettings.AddOrUpdateValue(nameof(PortalBaseAddress), value);
        }
    }
}
