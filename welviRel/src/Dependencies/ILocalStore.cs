using System.Threading.Tasks;

namespace welviRel.Dependencies
{
    /// <summary>
    /// Settings and files kept on the device.
    /// </summary>
    public interface ILocalStore
    {
        void SetSetting(string name, string value);

        string GetSetting(string name);

        Task SaveTextAsync(string filename, string text);

        Task<string> LoadTextAsync(string filename);

        /// <summary>
        /// The content is a string or a byte[].
        /// </summary>
        void SaveFile(string folderName, string filename, object content);

        string LoadFileAsText(string folderName, string filename);

        byte[] LoadFileBinary(string folderName, string filename);

        bool FileExists(string folderName, string fileName);

        void ClearLocalFiles(string folderName);

        void ClearOlderCacheFiles(string baseFolder, string currentVersion);
    }
}
