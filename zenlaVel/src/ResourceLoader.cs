/*
 * Copies every manifest resource of the assembly loaded by the name SharedLib into a static
 * dictionary of byte arrays, keyed by resource name with a leading "SharedLib." and then
 * "Resources." removed. The dictionary is filled on the first call that needs it, and later
 * lookups are served from memory. The byte, string and stream accessors all read from that
 * dictionary, and ResourceList exposes its keys as a cached array.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

namespace zenlaVel
{
    public static class ResourceLoader
    {
        #region fields

        /// <summary>
        /// Built once from the dictionary keys on first access and returned as-is afterwards.
        /// </summary>
        private static string[] _resourceList;
        private static Dictionary<string, byte[]> _resources;

        #endregion

        public static string[] ResourceList
        {
            get
            {
                if (_resourceList == null)
                {
                    try
                    {
                        if (_resources == null)
                        {
                            LoadResourcesInMemory();
                        }
                        _resourceList = _resources.Keys.ToArray();
                    }
                    catch (Exception)
                    {
                        // If building the list throws, an empty array is cached and returned from
                        // then on, with no retry.
                        _resourceList = new string[] { };
                    }
                }
                return _resourceList;
            }
        }

        /// <summary>
        /// Returns a new MemoryStream over the cached bytes, or null when the assembly argument is
        /// null or the name is not a key. The argument is only checked against null, and the lookup
        /// always uses the SharedLib cache.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            if (assembly == null)
                return null;

            //In memory cache
            if (_resources == null)
            {
                LoadResourcesInMemory();
            }
            if (!_resources.ContainsKey(resourceFileName))
                return null;
            var resourceStream = new MemoryStream(_resources[resourceFileName]);

            return resourceStream;
        }

        private static void LoadResourcesInMemory()
        {
            try
            {
                var assembly = GetSharedLibAssembly();

                // The dictionary is assigned before the loop. If a step inside the loop fails, it
                // keeps the entries copied so far, and the null checks elsewhere never trigger a
                // reload.
                _resources = new Dictionary<string, byte[]>();
                foreach (var resource in assembly.GetManifestResourceNames())
                {
                    using (var stream = assembly.GetManifestResourceStream(resource))
                    using (var memstream = new MemoryStream())
                    {
                        stream.CopyTo(memstream);
                        var resourceName = resource;
                        // Prefixes are stripped in this order, so "SharedLib.Resources.icon.png"
                        // becomes "icon.png". Names that reduce to the same key overwrite earlier
                        // entries.
                        if (resourceName.StartsWith("SharedLib."))
                        {
                            resourceName = resourceName.Substring("SharedLib.".Length);
                        }
                        if (resourceName.StartsWith("Resources."))
                        {
                            resourceName = resourceName.Substring("Resources.".Length);
                        }
                        _resources[resourceName] = memstream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                welviRel.Log.e("RES", ex);
            }
        }


        public static byte[] GetEmbeddedResourceBytes(string resourceFileName)
        {
            // Returns the stored array itself, so a caller that changes it changes what every
            // later caller gets.
            if (_resources != null && _resources.ContainsKey(resourceFileName))
            {
                return _resources[resourceFileName];
            }

            var assembly = GetSharedLibAssembly();
            if (assembly == null)
                return null;

            // Reached when the cache is not loaded yet or lacks the name. This call loads the
            // cache if needed and then looks the name up again.
            var resourceStream = GetEmbeddedResourceStream(assembly, resourceFileName);
            if (resourceStream == null) return null;
            using (var memoryStream = new MemoryStream())
            {
                resourceStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        private static Assembly _assembly;

        private static Assembly GetSharedLibAssembly()
        {
            // A failed load leaves the field null, so the next call tries Assembly.Load again.
            if (_assembly == null)
            {
                try
                {
                    _assembly = Assembly.Load(new AssemblyName() { Name = "SharedLib" });
                }
                catch (Exception)
                {
                }
            }
            return _assembly;
        }

        public static string GetEmbeddedResourceString(string resourceFileName)
        {
            //In memory cache
            if (_resources != null && _resources.ContainsKey(resourceFileName))
            {
                return Encoding.UTF8.GetString(_resources[resourceFileName], 0, _resources[resourceFileName].Length);
            }

            var assembly = GetSharedLibAssembly();
            if (assembly == null)
                return null;
            var resourceStream = GetEmbeddedResourceStream(assembly, resourceFileName);
            if (resourceStream == null) return null;
            using (var stringReader = new StreamReader(resourceStream))
            {
                return stringReader.ReadToEnd();
            }
        }


    }
}
