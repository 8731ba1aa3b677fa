// Stand-in for Xamarin.Essentials (the served 1.8.1 build throws for every call this code
// makes): Preferences, SecureStorage and DeviceDisplay, with only the calls that welviRel and
// welviRel.Droid make. Preferences live in memory for the life of the process, SecureStorage in
// a file in the app's home folder. Platform, the Android-only part, stands in stubs/Android.
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public static bool ContainsKey(string key) => _values.ContainsKey(key);

        public static void Set(string key, string value) => _values[key] = value;
    }

    public static class SecureStorage
    {
        // Kept on the phone, in the app's home folder, so it outlives the app's process.
        static string File => System.IO.Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".securestorage.json");
        static readonly object Gate = new object();

        static Dictionary<string, string> Load() => System.IO.File.Exists(File)
            ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values) => System.IO.File.WriteAllText(File, Newtonsoft.Json.JsonConvert.SerializeObject(values));

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                Load().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>
        /// Width and height are in pixels.
        /// </summary>
        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Settable so that the stand-in phone can give its own screen; all zero until it does.
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; set; }
    }
}
