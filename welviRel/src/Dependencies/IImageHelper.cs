namespace welviRel.Dependencies
{
    /// <summary>
    /// Downloads images and scales them on the platform.
    /// </summary>
    public interface IImageHelper
    {
        DownloadImageResult DownloadImageWithData(string uri, int imageCount, bool scale);

        DownloadImageResult DownloadResizeImageWithAspectRatio(string uri, double maxWidth, double maxHeight);
    }
}
