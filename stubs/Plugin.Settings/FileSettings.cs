// Stand-in for the Plugin.Settings package: settings kept in one text file, a "key=value" line each, in the local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    internal sealed class FileSettings : ISettings
    {
        private static readonly object Lock = new object();

        // The folder is worked out on every call, so a change of XDG_DATA_HOME is followed.
        private static string GetPath(string fileName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            // Here fileName names a text file in the local application data folder; in the package
            // it names the platform's preference store (Android shared preferences, iOS user
            // defaults suite).
            return Path.Combine(folder, fileName ?? "Settings.txt");
        }

        private static Dictionary<string, string> Load(string path)
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            return File.ReadAllLines(path).Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }

        private static string GetRaw(string key, string fileName)
        {
            lock (Lock)
            {
                return Load(GetPath(fileName)).TryGetValue(key, out var value) ? value : null;
            }
        }

        private static bool SetRaw(string key, string value, string fileName)
        {
            lock (Lock)
            {
                var path = GetPath(fileName);
                var values = Load(path);
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each write rewrites the whole file with every key, rather than a single
                // preference entry as in the platform stores.
                File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return GetRaw(key, fileName) ?? defaultValue;
        }

        public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null)
        {
            return Guid.TryParse(GetRaw(key, fileName), out var value) ? value : defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
        {
            return DateTime.TryParseExact(GetRaw(key, fileName), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value)
                ? value
                : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            return SetRaw(key, value, fileName);
        }

        public bool AddOrUpdateValue(string key, Guid value, string fileName = null)
        {
            return SetRaw(key, value.ToString("D"), fileName);
        }

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null)
        {
            return SetRaw(key, value.ToString("o", CultureInfo.InvariantCulture), fileName);
        }
    }
}
