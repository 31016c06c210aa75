// Stands in for Xamarin.Essentials, which only throws off a phone: preferences, secure storage and app folders are files under $MELRIZO_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's data folder: $MELRIZO_DATA, or `melrizo-data` under the current directory. Read on
    /// each use, so the folder follows the variable.
    /// </summary>
    internal static class DataFolder
    {
        internal static readonly object Sync = new object();

        internal static string Root
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("MELRIZO_DATA");
                return Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.Combine(Directory.GetCurrentDirectory(), "melrizo-data") : folder);
            }
        }

        internal static string Sub(string name)
        {
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        internal static string File(string name)
        {
            Directory.CreateDirectory(Root);
            return Path.Combine(Root, name);
        }

        internal static JObject Load(string path)
        {
            if (!System.IO.File.Exists(path))
                return new JObject();
            using (var reader = new JsonTextReader(new StringReader(System.IO.File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        internal static void Save(string path, JObject store)
        {
            System.IO.File.WriteAllText(path, store.ToString(Formatting.Indented));
        }
    }

    public static class Preferences
    {
        public static string Get(string key, string defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);

        public static bool Get(string key, bool defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);

        public static int Get(string key, int defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);

        public static long Get(string key, long defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);

        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => DateTime.FromBinary(Read(key, defaultValue.ToBinary(), sharedName));

        public static void Set(string key, string value, string sharedName = null) => Write(key, value, sharedName);

        public static void Set(string key, bool value, string sharedName = null) => Write(key, value, sharedName);

        public static void Set(string key, int value, string sharedName = null) => Write(key, value, sharedName);

        public static void Set(string key, long value, string sharedName = null) => Write(key, value, sharedName);

        public static void Set(string key, DateTime value, string sharedName = null) => Write(key, value.ToBinary(), sharedName);

        public static void Remove(string key, string sharedName = null) => Write(key, null, sharedName);

        public static void Clear(string sharedName = null)
        {
            lock (DataFolder.Sync)
            {
                File.Delete(StorePath(sharedName));
            }
        }

        private static string StorePath(string sharedName) =>
            DataFolder.File(sharedName == null ? "preferences.json" : "preferences." + sharedName + ".json");

        private static T Read<T>(string key, T defaultValue, string sharedName)
        {
            lock (DataFolder.Sync)
            {
                var value = DataFolder.Load(StorePath(sharedName))[key];
                return value == null ? defaultValue : value.ToObject<T>();
            }
        }

        private static void Write(string key, object value, string sharedName)
        {
            lock (DataFolder.Sync)
            {
                var path = StorePath(sharedName);
                var store = DataFolder.Load(path);
                if (value == null)
                    store.Remove(key);
                else
                    store[key] = JToken.FromObject(value);
                DataFolder.Save(path, store);
            }
        }
    }

    /// <summary>
    /// Values are kept as plain JSON text in securestorage.json, readable by anyone with the data
    /// folder, whereas Xamarin.Essentials encrypts them with the platform keychain or keystore.
    /// </summary>
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key)
        {
            lock (DataFolder.Sync)
            {
                return Task.FromResult((string)DataFolder.Load(StorePath)[key]);
            }
        }

        /// <summary>
        /// A null value is stored as JSON null here, and GetAsync then returns null, whereas
        /// Xamarin.Essentials throws ArgumentNullException for a null value.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (DataFolder.Sync)
            {
                var store = DataFolder.Load(StorePath);
                store[key] = value;
                DataFolder.Save(StorePath, store);
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (DataFolder.Sync)
            {
                File.Delete(StorePath);
            }
        }

        private static string StorePath => DataFolder.File("securestorage.json");
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => DataFolder.Sub("data");

        public static string CacheDirectory => DataFolder.Sub("cache");
    }
}
