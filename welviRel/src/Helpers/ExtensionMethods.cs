/*
 * Adds helpers for tasks and resource dictionaries. Get returns a typed resource and resolves
 * OnPlatform entries for the running platform.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace welviRel.Helpers
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The body is empty, so a call neither awaits the task nor observes its faults.
        /// </summary>
        public static void NoWarning(this Task task)
        {
        }

        public static T Get<T>(this ResourceDictionary dictionary, string resourceName) where T : class
        {
            // A missing key, a value of another type, no matching platform entry, or any exception
            // during lookup all give null.
            if (dictionary.ContainsKey(resourceName))
            {
                try
                {
                    var rawValue = dictionary[resourceName];
                    if (rawValue is OnPlatform<T> onPlatform)
                    {
                        // An entry listing several platforms matches any of them.
                        return onPlatform.Platforms.FirstOrDefault(p => p.Platform.Contains(Device.RuntimePlatform))?.Value as T;
                    }
                    else
                    {
                        // The as cast turns a value that is not a T into null rather than
                        // throwing.
                        return dictionary[resourceName] as T;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return null;
        }
    }
}
