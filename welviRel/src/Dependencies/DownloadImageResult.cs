/*
 * Holds downloaded image bytes for a menu item and turns them into Xamarin.Forms image objects
 * when first read. Image is built from Data and DrawerMenuImageSource from DrawerMenuData. Each is
 * cached after it is first built. Each returns null while its bytes are null.
 */
using System.Threading;
using Xamarin.Forms;
using welviRel.Models;
using System.IO;
using System.Threading.Tasks;

namespace welviRel.Dependencies
{
	public class DownloadImageResult
	{
        Image _image;

        public Image Image
        {
            get
            {
                if (Data == null)
                    return null;
                              
                // The stream lambda reads Data each time it runs and wraps it in a new
                // MemoryStream. Each load therefore starts at position zero, even though the Image
                // itself is built only once.
                return _image ?? (_image = new Image()
                {
                    Source = new StreamImageSource
                    {
                        Stream = ((System.Threading.CancellationToken ct) => { return Task.FromResult((Stream)new MemoryStream(Data)); })
                    }
                });
            }
        }

        public float Height { get; set; }

        public float Width { get; set; }

        public int ClickedCount { get; set; }

        public byte[] Data { get; set; }

        ImageSource _drawerMenuImageSource;

        public ImageSource DrawerMenuImageSource
		{
			get
			{
                if (DrawerMenuData == null)
                    return null;
                
                return _drawerMenuImageSource ?? (_drawerMenuImageSource = new StreamImageSource
                {
                    Stream = ((System.Threading.CancellationToken ct) => { return Task.FromResult((Stream)new MemoryStream(DrawerMenuData)); })
                });
			}
		}

        public byte[] DrawerMenuData { get; set; }

        public SimpleMenuItem MenuItem { get; set; }

        public override string ToString()
        {
            // With MenuItem.label "Home" and null Data this gives "Home without image"; with bytes
            // present it gives "Home with image".
            return $"{MenuItem.label} with{(Data == null ? "out" : "")} image";
        }
    }
}
