/*
 * Supplies image bytes and sizes to shared code, either untouched or scaled to fit the screen or a
 * bounding box. Both public methods first call GetImage. GetImage takes the image from a bundled
 * drawable whose name matches the URI's file name, from a disk copy, or from a download that is
 * then saved to disk. Scaling produces a new bitmap, which is re-encoded as PNG so that the
 * returned Data matches the returned Width and Height. Any exception is logged and turned into an
 * empty result, so callers must check Data for null.
 */
using System;
using System.IO;
using System.Net;
using Android.Content.Res;
using Android.Graphics;
using welviRel.Common;
using Xamarin.Essentials;
using welviRel.Dependencies;
using welviRel.Models;


[assembly: Xamarin.Forms.Dependency(typeof(welviRel.Droid.Dependencies.ImageHelperDroid))]
namespace welviRel.Droid.Dependencies
{
    public class ImageHelperDroid : IImageHelper
    {
        /// <summary>
        /// With scale set, the image is resized so that imageCount copies of its height fit the
        /// screen's shorter side. Without it, the source bytes and size are returned as loaded.
        /// </summary>
        public DownloadImageResult DownloadImageWithData(string uri, int imageCount, bool scale)
        {
            try
            {
                (var bitmap, var buffer) = GetImage(uri);
                var width = bitmap.Width;
                var height = bitmap.Height;

                if (scale)
                {
                    // The factor is a ratio and may be above 1, in which case the image is
                    // enlarged rather than shrunk.
                    var scaleFactor = calculateInSampleSizeScale(DeviceDisplay.MainDisplayInfo.Height, DeviceDisplay.MainDisplayInfo.Width, bitmap.Height, imageCount);
                    var matrix = new Matrix();
                    matrix.PostScale(scaleFactor, scaleFactor);
                    // The final true asks for filtered scaling. Width and height are then read
                    // back from the new bitmap rather than computed from the factor.
                    var scaledImage = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
                    width = scaledImage.Width;
                    height = scaledImage.Height;

                    // get bytes of scaled down image
                    using (var scaledImageStream = new MemoryStream())
                    {
                        scaledImage.Compress(Bitmap.CompressFormat.Png, 100, scaledImageStream);
                        buffer = scaledImageStream.ToArray();
                    }
                }

                return new DownloadImageResult
                {
                    Data = buffer,
                    Width = width,
                    Height = height
                };
            }
            catch (Exception ex)
            {
                // Covers failures from download, decode and scaling alike, whatever the message
                // says.
                Log.em("IMG", ex, $"Image '{uri}' not found");
            }

            return new DownloadImageResult();
        }

        /// <summary>
        /// Fits the image into maxWidth by maxHeight while keeping its aspect ratio. Only one bound
        /// is honoured: the other is recomputed from it.
        /// </summary>
        public DownloadImageResult DownloadResizeImageWithAspectRatio(string uri, double maxWidth, double maxHeight)
        {
            try
            {
                (var bitmap, var buffer) = GetImage(uri);
                var height = bitmap.Height;
                var width = bitmap.Width;

                // A portrait image with a positive maxHeight is scaled to maxHeight keeping the
                // aspect ratio.
                if (height > width && maxHeight > 0)
                {
                    // Example: a 400x800 image with maxHeight 200 gives 800/200 = 4, so maxWidth =
                    // 400/4 = 100.
                    maxWidth = width / (height / maxHeight);
                }
                else
                {
                    // Landscape, square, or maxHeight <= 0 all come here and fit to maxWidth. For
                    // example, 800x400 with maxWidth 200 gives maxHeight = 400/(800/200) = 100. A
                    // maxWidth of 0 makes the divisor infinite and both sizes 0.
                    maxHeight = height / (width / maxWidth);
                }

                // The casts truncate the fractional sizes. The false flag turns off filtering,
                // unlike the scaling in DownloadImageWithData.
                var scaledImage = Bitmap.CreateScaledBitmap(bitmap, (int)maxWidth, (int)maxHeight, false);
                // get bytes of scaled down image
                using (var scaledImageStream = new MemoryStream())
                {
                    scaledImage.Compress(Bitmap.CompressFormat.Png, 100, scaledImageStream);
                    buffer = scaledImageStream.ToArray();
                }

                return new DownloadImageResult
                {
                    Data = buffer,
                    Width = (float)maxWidth,
                    Height = (float)maxHeight
                };
            }
            catch (Exception ex)
            {
                Log.em("IMG", ex, $"Image '{uri}' not found");
            }
            // Same empty result as DownloadImageWithData: null data and zero size.
            return new DownloadImageResult
            {
                Data = null,
                Width = 0,
                Height = 0,
            };
        }

        /// <summary>
        /// Empty; it is called from EnvironmentInit.Init.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Example: a screen 1080 wide and 1920 high, imageCount 2 and imgHeight 900 give 1080 / 2
        /// / 900 = 0.6.
        /// </summary>
        private static float calculateInSampleSizeScale(double DeviceHeight, 
                                                        double DeviceWidth, 
                                                        int imgHeight,
                                                        int imageCount)
        {
            double shorterSide = 0;

            if(DeviceHeight > DeviceWidth)
            {
                shorterSide = DeviceWidth;
            }
            else
            {
                shorterSide = DeviceHeight;
            }

            // An imageCount or imgHeight of 0 makes this division infinite rather than throwing.
            return (float)(shorterSide / imageCount / imgHeight);
        }

        /// <summary>
        /// Returns the decoded bitmap together with bytes that encode the same image.
        /// </summary>
        private (Bitmap, byte[]) GetImage(string uri)
        {
            byte[] buffer;
            Bitmap bitmap;
            var filename = uri.Substring(uri.LastIndexOf("/") + 1).ToLowerInvariant();
            var context = global::Android.App.Application.Context;
            var resources = context.Resources;
            var resourceName = System.IO.Path.GetFileNameWithoutExtension(filename);
            // GetIdentifier returns 0 when no drawable of that name exists in the app package.
            var resourceId = resources.GetIdentifier(resourceName.ToLower(), "drawable", context.PackageName);
            // A master app skips bundled drawables and the disk copy, and so always downloads.
            if (resourceId == 0 || InitialSettings.isMasterApp)  // 0 for not found
            {
                // An existing Preferences key under the resource name is taken to mean a disk copy
                // exists. Different URIs with the same file name share that copy.
                if (Preferences.ContainsKey(resourceName) && !InitialSettings.isMasterApp)
                {
                    buffer = GlobalFunctions.GetFromDisk(resourceName);
                }
                else {

                    // The download is synchronous and blocks the caller's thread. A failed
                    // download throws into the caller's catch.
                    using (WebClient client = new WebClient())
                    {
                        buffer = client.DownloadData(uri);
                        // Every download overwrites the disk copy, so a master app keeps
                        // refreshing it.
                        GlobalFunctions.SaveToDisk(resourceName, buffer);
                    } 
                } 

                // DecodeByteArray gives null for undecodable bytes. The callers then fail on
                // bitmap.Width and return an empty result.
                bitmap = BitmapFactory.DecodeByteArray(buffer, 0, buffer.Length);
            }
            else
            {
                // CreateBitmap(Bitmap) makes a copy of the decoded resource bitmap.
                bitmap = Bitmap.CreateBitmap(BitmapFactory.DecodeResource(context.Resources, resourceId));
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream); //0 - ignored, PNG - lossless, so quality setting is ignored.
                    buffer = stream.ToArray();
                }
            }
            return (bitmap, buffer);
        }
    }
}
