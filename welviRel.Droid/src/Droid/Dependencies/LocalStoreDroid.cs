/*
 * Stores settings in one private SharedPreferences file, and text or binary files under the app's
 * Personal folder, optionally in a subfolder. The file methods resolve paths through
 * BuildPathForDocumentsDir, which creates the subfolder on demand. ClearOlderCacheFiles assumes
 * cache files sit in per-version subfolders of a base folder; it empties and removes every
 * subfolder whose name differs from the current version.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using welviRel.Dependencies;
using Android.App;
using welviRel.Common;
using welviRel.Models;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.Droid.Dependencies.LocalStoreDroid))]
namespace welviRel.Droid.Dependencies
{
    public class LocalStoreDroid : ILocalStore
    {
        /// <summary>
        /// Evaluated on each access. Every path in this class is rooted here.
        /// </summary>
        private static string DocumentsPath => Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);

        public void SetSetting(string name, string value)
        {
            var editor = Application.Context.GetSharedPreferences(USER_PREF_MAIN_KEY, FileCreationMode.Private).Edit();
            editor.PutString(name, value);
            // Commit writes synchronously before returning.
            editor.Commit();
        }

        public string GetSetting(string name)
        {
            var prefs = Application.Context.GetSharedPreferences(USER_PREF_MAIN_KEY, FileCreationMode.Private);
            // A missing key returns an empty string, not null, so absent and empty values look the
            // same.
            return prefs.GetString(name, string.Empty);
        }
        /// <summary>
        /// Name of the single preferences file used by both setting methods.
        /// </summary>
        private static readonly string USER_PREF_MAIN_KEY = "USER_PREF_MAIN_KEY";

        public async Task SaveTextAsync(string filename, string text)
        {
            var documentsPath = Path.Combine(DocumentsPath, filename);
            // CreateText overwrites any existing file. No folder is created, so filename may only
            // name an existing subfolder.
            using (var sw = File.CreateText(documentsPath))
            {
                await sw.WriteAsync(text);
            }
        }

        public async Task<string> LoadTextAsync(string filename)
        {
            var documentsPath = Path.Combine(DocumentsPath, filename);
            // A missing file makes File.OpenText throw FileNotFoundException to the caller.
            using (var sr = File.OpenText(documentsPath))
            {
                return await sr.ReadToEndAsync();
            }
        }

        public void SaveFile(string folderName, string filename, object content)
        {
            // Only string and byte[] are written; any other content type, including null, is
            // ignored without error.
            if (content is string)
            {
                File.WriteAllText(BuildPathForDocumentsDir(folderName, filename), (string)content);
            }
            else if (content is byte[])
            {
                File.WriteAllBytes(BuildPathForDocumentsDir(folderName, filename), (byte[])content);
            }
        }

        public string LoadFileAsText(string folderName, string filename)
        {
            return File.ReadAllText(BuildPathForDocumentsDir(folderName, filename));
        }

        public byte[] LoadFileBinary(string folderName, string filename)
        {
            return File.ReadAllBytes(BuildPathForDocumentsDir(folderName, filename));
        }

        public bool FileExists(string folderName, string fileName)
        {
            return File.Exists(BuildPathForDocumentsDir(folderName, fileName));
        }

        public void ClearLocalFiles(string folderName)
        {
            // A null folder clears the top level of the Personal folder.
            if (folderName == null)
                folderName = "";

            var documentsPath = Path.Combine(DocumentsPath, folderName);
            // Deletes only the files directly inside the folder; subfolders and their contents
            // stay.
            if (Directory.Exists(documentsPath))
                Array.ForEach(Directory.GetFiles(documentsPath), File.Delete);
        }

        /// <summary>
        /// Cache files are stored on app per version, but the PCL interface will not allow to 
        /// delete files from an old version another, old version has already been deleted. Meanwhile, these
        /// files stay in the App folder and need to be cleared manually.
        /// This function will delete the cache from any old version folders.
        /// </summary>
        /// <param name="baseFolder"></param>
        /// <param name="currentVersion"></param>
        public void ClearOlderCacheFiles(string baseFolder, string currentVersion)
        {
            // Any exception ends the sweep silently, so folders not yet reached are left in place.
            try
            {
                var documentsPath = Path.Combine(DocumentsPath, baseFolder);
                if (!Directory.Exists(documentsPath))
                    return;

                var folders = Directory.GetDirectories(documentsPath);
                foreach (var folder in folders)
                {
                    var currentfolder = Path.GetFileName(folder);
                    // The comparison ignores case, so "V2" counts as the current version "v2".
                    if (string.Compare(currentfolder, currentVersion, true) != 0)
                    {
                        ClearLocalFiles(baseFolder + "/" + currentfolder);
                        // Without the recursive flag, Directory.Delete removes only an empty
                        // directory; a version folder with subfolders throws here.
                        Directory.Delete(folder);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empty; it is called from EnvironmentInit.Init.
        /// </summary>
        public static void Init()
        {
        }

        static string BuildPathForDocumentsDir(string folderName, string fileName)
        {
            // A blank folder name means the top-level folder. The folder is created even for reads
            // and FileExists checks.
            string documentsPath = string.IsNullOrWhiteSpace(folderName) ? DocumentsPath : Path.Combine(DocumentsPath, folderName);
            if (!Directory.Exists(documentsPath))
            {
                Directory.CreateDirectory(documentsPath);
            }

            return Path.Combine(documentsPath, fileName);
        }
    }
}
