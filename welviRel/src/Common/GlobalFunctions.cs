using welviRel.Dependencies;
using welviRel.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace welviRel.Common
{
    public static class GlobalFunctions
    {
        /// <summary>
        /// The folder, under the device's documents, that SaveToDisk and GetFromDisk use.
        /// </summary>
        const string DiskFolder = "IXImages";

        public static IEmbeddedResourceCache embeddedResourceCache { get; set; }

        /// <summary>
        /// The version text of the running app; it names the folder of the local file cache.
        /// </summary>
        public static string currentVersion { get; set; }

        /// <summary>
        /// [0] is the device kind ("androidphone" or "androidtablet"), [1] the platform.
        /// </summary>
        public static string[] DeviceType => new[]
        {
            Device.Idiom == TargetIdiom.Tablet ? "androidtablet" : "androidphone",
            Device.Android
        };

        /// <summary>
        /// Joins the two with exactly one slash: "https://a/" and "/b.png" give "https://a/b.png".
        /// </summary>
        public static string GetSimpleImageURL(string baseHostUrl, string relativeUrl)
        {
            return $"{baseHostUrl?.TrimEnd('/')}/{relativeUrl?.TrimStart('/')}";
        }

        public static DownloadImageResult LoadImageDataFromUrl(string url)
        {
            return DependencyService.Get<IImageHelper>().DownloadImageWithData(url, 1, false);
        }

        public static DownloadImageResult LoadImageDataFromUrlAndModifyTheImageWithAspectRatio(string url, double maxWidth, double maxHeight)
        {
            return DependencyService.Get<IImageHelper>().DownloadResizeImageWithAspectRatio(url, maxWidth, maxHeight);
        }

        /// <summary>
        /// Null when nothing was saved under the key.
        /// </summary>
        public static byte[] GetFromDisk(string key)
        {
            var localStore = DependencyService.Get<ILocalStore>();
            if (!localStore.FileExists(DiskFolder, key))
            {
                return null;
            }
            return localStore.LoadFileBinary(DiskFolder, key);
        }

        /// <summary>
        /// Also sets the preference named key, which tells readers that the file is on disk.
        /// </summary>
        public static void SaveToDisk(string key, byte[] data)
        {
            DependencyService.Get<ILocalStore>().SaveFile(DiskFolder, key, data);
            Preferences.Set(key, $"{DiskFolder}/{key}");
        }

        /// <summary>
        /// Shows the message's text in an alert over the current page.
        /// </summary>
        public static void ShowErrorDialog(MsgId id)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(null, ParseHelper.GetMsgOrDefault(id), "Ok");
            });
        }
    }
}
