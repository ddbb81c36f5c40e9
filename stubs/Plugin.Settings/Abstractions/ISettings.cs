// Stand-in for the Plugin.Settings package: the settings contract, only the members this app calls, written from its callers.
using System;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null);

        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);

        bool AddOrUpdateValue(string key, Guid value, string fileName = null);

        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}
