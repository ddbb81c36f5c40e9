// Stand-in for the Plugin.Settings package: settings kept in a plain text file, one "key value" line each, key and value base64 (UTF-8) split by a space.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    internal sealed class FileSettings : ISettings
    {
        private const string DefaultFileName = "Settings.txt";

        private static readonly object Lock = new object();

        // The folder is worked out on every call, so a change of XDG_DATA_HOME is followed.
        private static string GetPath(string fileName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            var name = string.IsNullOrEmpty(fileName) ? DefaultFileName : fileName;
            return Path.Combine(folder, name);
        }

        private static Dictionary<string, string> Load(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            if (!File.Exists(path))
            {
                return values;
            }

            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                var separator = line.IndexOf(' ');
                if (separator < 0)
                {
                    continue;
                }

                try
                {
                    var key = Decode(line.Substring(0, separator));
                    var value = Decode(line.Substring(separator + 1));
                    values[key] = value;
                }
                catch (FormatException)
                {
                    // A damaged line is skipped.
                }
            }

            return values;
        }

        private static void Save(string path, Dictionary<string, string> values)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var builder = new StringBuilder();
            foreach (var pair in values)
            {
                builder.Append(Encode(pair.Key)).Append(' ').Append(Encode(pair.Value)).Append('\n');
            }

            var temporary = path + ".tmp";
            File.WriteAllText(temporary, builder.ToString(), new UTF8Encoding(false));
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            File.Move(temporary, path);
        }

        private static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        private static string GetRaw(string key, string fileName)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (Lock)
            {
                var values = Load(GetPath(fileName));
                return values.TryGetValue(key, out var value) ? value : null;
            }
        }

        private static bool SetRaw(string key, string value, string fileName)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (Lock)
            {
                var path = GetPath(fileName);
                var values = Load(path);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                Save(path, values);
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return GetRaw(key, fileName) ?? defaultValue;
        }

        public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null)
        {
            var raw = GetRaw(key, fileName);
            return raw != null && Guid.TryParseExact(raw, "D", out var value) ? value : defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
        {
            var raw = GetRaw(key, fileName);
            return raw != null && DateTime.TryParseExact(raw, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value)
                ? value
                : defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null)
        {
            var raw = GetRaw(key, fileName);
            return raw != null && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            var raw = GetRaw(key, fileName);
            return raw != null && bool.TryParse(raw, out var value) ? value : defaultValue;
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

        public bool AddOrUpdateValue(string key, int value, string fileName = null)
        {
            return SetRaw(key, value.ToString(CultureInfo.InvariantCulture), fileName);
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            return SetRaw(key, value ? "True" : "False", fileName);
        }

        public void Remove(string key, string fileName = null)
        {
            SetRaw(key, null, fileName);
        }

        public void Clear(string fileName = null)
        {
            lock (Lock)
            {
                var path = GetPath(fileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
