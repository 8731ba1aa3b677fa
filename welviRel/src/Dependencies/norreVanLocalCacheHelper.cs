/*
 * Caches files on the device under a folder keyed by the app's current version, using the platform
 * ILocalStore and IPlatformService from DependencyService. Reads and existence checks look in
 * GlobalFunctions.embeddedResourceCache first, so a bundled resource with the same name takes
 * precedence over a saved local file.
 */
using Xamarin.Forms;
using welviRel.Common;

namespace welviRel.Dependencies
{
    public static class norreVanLocalCacheHelper
    {
        /// <summary>
        /// Rebuilt on every access. For example, version 2.1 gives IXCH/2.1, so files saved under
        /// one version are not found after the version changes.
        /// </summary>
        private static string folderName
        {
            get
            {
                return string.Format("IXCH/{0}", GlobalFunctions.currentVersion);
            }
        }

        public static void ClearOlderCacheFiles()
        {
            // Passes the root folder and the current version separately; the ILocalStore
            // implementation decides which folders count as older.
            DependencyService.Get<ILocalStore>().ClearOlderCacheFiles("IXCH", GlobalFunctions.currentVersion);
        }

        public static void SaveAsLocalFile(string fileName, object content)
        {
            DependencyService.Get<ILocalStore>().SaveFile(folderName, fileName, content);
        }

        public static string GetLocalFileAsText(string fileName)
        {
            if (GlobalFunctions.embeddedResourceCache.DoesResourceExist(fileName))
                return GlobalFunctions.embeddedResourceCache.GetResourceAsString(fileName);

            return DependencyService.Get<ILocalStore>().LoadFileAsText(folderName, fileName);
        }

        public static byte[] GetLocalFileBinary(string fileName)
        {
            if (GlobalFunctions.embeddedResourceCache.DoesResourceExist(fileName))
                return GlobalFunctions.embeddedResourceCache.GetResourceAsBytearray(fileName);

            return DependencyService.Get<ILocalStore>().LoadFileBinary(folderName, fileName);
        }

        /// <summary>
        /// An embedded resource increments IC.CacheHitsResources and returns true without querying
        /// the store. Otherwise, IC.CacheHitsLocal increases only when the store finds the file.
        /// </summary>
        public static bool LocalFileExists(string fileName)
        {
            if (GlobalFunctions.embeddedResourceCache.DoesResourceExist(fileName))
            {
                IC.CacheHitsResources += 1;
                return true;
            }

            var result = DependencyService.Get<ILocalStore>().FileExists(folderName, fileName);
            if (result)
                IC.CacheHitsLocal += 1;
            return result;
        }

        public static void ClearAllLocalFiles()
        {
            // Clears the web view cache together with the files in the current version's folder
            // only.
            DependencyService.Get<IPlatformService>().ClearWebViewCache();
            DependencyService.Get<ILocalStore>().ClearLocalFiles(folderName);
        }
    }
}
