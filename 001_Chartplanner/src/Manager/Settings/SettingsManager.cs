/*
 * Stores one TSettings object as indented JSON in a file. It loads the object fresh for every read
 * and writes the whole object back for every change, with nothing cached between calls. A missing
 * file reads as a new TSettings with its defaults, while an empty or malformed file throws.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Chartplanner.Manager.Settings
{
    public static class SettingsManager<TSettings> where TSettings : new()
    {
        public static T GetSetting<T>(Func<TSettings, T> selector, string settingsFilePath)
        {
            var s = Load(settingsFilePath);
            return selector(s);
        }

        public static void SaveSetting(Action<TSettings> saveAction, string settingsFilePath)
        {
            // Read-modify-write: the action mutates a freshly loaded object, then the whole
            // object, untouched properties included, is written back.
            var s = Load(settingsFilePath);
            saveAction(s);
            Save(s, settingsFilePath);
        }

        public static void Save(string settingsFilePath)
        {
            var s = Load(settingsFilePath);
            Save(s, settingsFilePath);
        }

        /// <summary>
        /// One lock is shared by all callers of the same TSettings type, whatever path they pass,
        /// since static fields exist per closed generic type.
        /// </summary>
        static readonly object _settingsLock = new object();

        private static TSettings Load(string settingsFilePath)
        {
            lock (_settingsLock)
            {
                if (!File.Exists(settingsFilePath))
                {
                    // Nothing is written here; the file first appears on the first save.
                    return new TSettings();
                }

                var rawContents = File.ReadAllText(settingsFilePath);
                // A file that exists but holds only whitespace is an error, not a reset to
                // defaults.
                if (string.IsNullOrWhiteSpace(rawContents))
                {
                    throw new Exception($"Cannot read the settings (file is empty); path: '{settingsFilePath}'");
                }

                try
                {
                    return JsonConvert.DeserializeObject<TSettings>(rawContents);
                }
                catch (Exception e)
                {
                    // Wraps the Json.NET error with the path and keeps it as the inner exception.
                    throw new Exception($"Cannot read the settings; path: '{settingsFilePath}'", e);
                }
            }
        }

        private static void Save(TSettings s, string settingsFilePath)
        {
            lock (_settingsLock)
            {
                var rawContents = JsonConvert.SerializeObject(s, Formatting.Indented);
                File.WriteAllText(settingsFilePath, rawContents);
            }
        }
    }
}
