// Stand-in for the phone: Android.Graphics (Color, Bitmap, BitmapFactory, Matrix) and
// Android.Graphics.Drawables. Decoding, scaling and PNG/JPEG encoding are handed on to SkiaSharp.
using System;
using System.Globalization;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    // A colour as one ARGB int, as Android keeps it.
    public struct Color
    {
        readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }

        public static Color Transparent => new Color(0);

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        // Accepts "#RRGGBB" and "#AARRGGBB", as Android does, and Android's colour names.
        public static Color ParseColor(string colorString)
        {
            // A null string throws IllegalArgumentException here; on Android, parseColor fails
            // with a NullPointerException instead.
            if (colorString != null && colorString.StartsWith("#"))
            {
                var hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8)
                    && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                    return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
            }
            else if (colorString != null)
            {
                // Other names that Android accepts, such as grey, aqua, lime, navy or silver, fall
                // through to the exception here.
                switch (colorString.ToLowerInvariant())
                {
                    case "black": return new Color(unchecked((int)0xFF000000));
                    case "darkgray": return new Color(unchecked((int)0xFF444444));
                    case "gray": return new Color(unchecked((int)0xFF888888));
                    case "lightgray": return new Color(unchecked((int)0xFFCCCCCC));
                    case "white": return new Color(unchecked((int)0xFFFFFFFF));
                    case "red": return new Color(unchecked((int)0xFFFF0000));
                    case "green": return new Color(unchecked((int)0xFF00FF00));
                    case "blue": return new Color(unchecked((int)0xFF0000FF));
                    case "yellow": return new Color(unchecked((int)0xFFFFFF00));
                    case "cyan": return new Color(unchecked((int)0xFF00FFFF));
                    case "magenta": return new Color(unchecked((int)0xFFFF00FF));
                    case "transparent": return Transparent;
                }
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public class Matrix : Java.Lang.Object
    {
        public Matrix() { }

        /// <summary>
        /// Only scale factors are kept; translation, rotation and skew are not modelled.
        /// </summary>
        internal float ScaleX { get; private set; } = 1f;
        internal float ScaleY { get; private set; } = 1f;

        public bool PostScale(float sx, float sy)
        {
            ScaleX *= sx;
            ScaleY *= sy;
            return true;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Skia;

        internal Bitmap(SKBitmap skia) { Skia = skia; }

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Skia))
            using (var data = image.Encode(format.Skia, Math.Max(0, Math.Min(100, quality))))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public static Bitmap CreateBitmap(Bitmap src) => new Bitmap(src.Skia.Copy());

        // The (x, y, width, height) part of src, mapped through the matrix's scale.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x, y, width and height must lie within the bitmap and be > 0");
            var sx = m?.ScaleX ?? 1f;
            var sy = m?.ScaleY ?? 1f;
            // A negative scale only sets the result's size by its magnitude; unlike on Android,
            // the pixels are not mirrored.
            var newWidth = JavaRound(Math.Abs(width * sx));
            var newHeight = JavaRound(Math.Abs(height * sy));
            return Draw(source, new SKRect(x, y, x + width, y + height), newWidth, newHeight, filter);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            Draw(src, new SKRect(0, 0, src.Width, src.Height), dstWidth, dstHeight, filter);

        static Bitmap Draw(Bitmap source, SKRect part, int width, int height, bool filter)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var result = new SKBitmap(new SKImageInfo(width, height, source.Skia.ColorType, source.Skia.AlphaType));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Clear(SKColors.Transparent);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest, SKMipmapMode.None);
                canvas.DrawBitmap(source.Skia, part, new SKRect(0, 0, width, height), sampling);
            }
            return new Bitmap(result);
        }

        static int JavaRound(float value) => (int)Math.Floor(value + 0.5f);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Skia.Dispose();
            base.Dispose(disposing);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Skia;

            CompressFormat(SKEncodedImageFormat skia) { Skia = skia; }

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // If offset and length fall outside data, ArgumentOutOfRangeException is thrown here,
            // where Android throws ArrayIndexOutOfBoundsException.
            using (var bytes = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            using (var codec = SKCodec.Create(bytes))
            {
                if (codec == null)
                    return null;
                var skia = SKBitmap.Decode(codec);
                return skia == null ? null : new Bitmap(skia);
            }
        }

        public static Bitmap DecodeResource(Resources res, int id)
        {
            // The file is decoded at its own pixel size; Android would scale it from the
            // resource's density to the screen's.
            var path = res.DrawablePath(id);
            if (path == null)
                return null;
            var bytes = File.ReadAllBytes(path);
            return DecodeByteArray(bytes, 0, bytes.Length);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color) { Color = color; }

        public Android.Graphics.Color Color { get; }
    }
}
