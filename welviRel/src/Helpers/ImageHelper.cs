using System;
using System.Linq;
using Xamarin.Forms;

namespace welviRel.Helpers
{
    public static class ImageHelper
    {
        /// <summary>
        /// One IC unit on a tablet is the long screen side divided into 320; on a phone it is the
        /// short side divided into 100.
        /// </summary>
        public const double ICUnitsTablet = 320.0; // this is the width (of an horizontal tablet in portrate mode)
        public const double ICUnitsPhone = 100.0;

        /// <summary>
        /// Size of one IC unit in Xamarin layout units, recomputed on every read from
        /// App.DeviceSize, so it follows rotation. Example: a phone of 360 by 640 gives 3.6 per
        /// unit.
        /// </summary>
        public static double ICDefinedXamarinWidthUnit
        {
            get
            {
                if (Device.Idiom != TargetIdiom.Tablet) // This is one IC Unit for Phone and it's dynamic
                    return Math.Min(App.DeviceSize.Width, App.DeviceSize.Height) / ICUnitsPhone;

                // DefinedUnitForTablet is dynamic also.
                return Math.Max(App.DeviceSize.Width, App.DeviceSize.Height) / ICUnitsTablet;
            }
        }

        /// <summary>
        /// The IC Defined Real Pixels Unit
        /// </summary>
        public static double ICDefinedRealPixelsUnit
        {
            // Same rule as ICDefinedXamarinWidthUnit but in physical pixels from App.ScreenWidth
            // and App.ScreenHeight; use it to size downloaded bitmaps, not layouts.
            get
            {
                if (Device.Idiom != TargetIdiom.Tablet)
                    return Math.Min(App.ScreenWidth, App.ScreenHeight) / ICUnitsPhone;

                return Math.Max(App.ScreenWidth, App.ScreenHeight) / ICUnitsTablet;
            }
        }

        /// <summary>
        /// Converts IC units to layout units; 10 units on a 360-wide phone gives 36.
        /// </summary>
        public static double GetRealWidth(double widthInICUnits)
        {
            return widthInICUnits * ICDefinedXamarinWidthUnit;
        }

        /// <summary>
        /// Application, given the URL provided return the image.
        /// </summary>
        /// <param name="nonQualifiedUrl">Non qualified URL, it needs to be manipulated before the Image Data is downloaded.</param>
        /// <param name="widthInICUnits">Width requested, check IC units at the begining of this file</param>
        public static Dependencies.DownloadImageResult GetImage(string nonQualifiedUrl, double widthInICUnits)
        {
            // Any failure is logged and turned into a null return, so callers must handle null
            // rather than catch.
            try
            {
                // The requested width in physical pixels becomes the longest side passed to the
                // loader, so images are fetched at screen resolution.
                double maxdim = widthInICUnits * ICDefinedRealPixelsUnit;
                return Common.GlobalFunctions.LoadImageDataFromUrlAndModifyTheImageWithAspectRatio(Common.GlobalFunctions.GetSimpleImageURL(IC.BaseHostUrl, nonQualifiedUrl), maxdim, 0);
            }
            catch (Exception ex)
            {
                DependencyService.Get<Dependencies.IPlatformService>()
                    .Log("[ImageHelper]", $"GetImage failed for '{nonQualifiedUrl}', got {ex}");
            }
            return null;
        }

        public static Image LoadAndCreateImage(string nonQualifiedUrl, double widthInICUnits)
        {
            try
            {
                var image = GetImage(nonQualifiedUrl, widthInICUnits);
                // A result with no Data yields a null Image, so both are checked before styling.
                if (image == null || image.Image == null)
                    return null;

                var result = image.Image;
                result.Aspect = Aspect.AspectFit;
                result.VerticalOptions = LayoutOptions.End;
                return result;
            }
            catch (Exception ex)
            {
                DependencyService.Get<Dependencies.IPlatformService>()
                    .Log("[ImageHelper]", $"LoadAndCreateImage failed for '{nonQualifiedUrl}', got {ex}");
            }
            return null;
        }

        /// <summary>
        /// Always returns a layout, possibly holding only the padding box when the image fails to
        /// load, so the caller never receives null.
        /// </summary>
        public static View GetImageWithGestureRecognizer(double padding, string imageUrl, double width, double ypadding, TapGestureRecognizer tapgesture, bool addPadding, bool addMargin = false)
        {
            StackLayout stackLayout = CreateHorizontalStackLayout(ypadding);

            // Add padding if necessary
            if (addPadding)
                stackLayout.Children.Add(CreateBoxView(padding));

            // Add the image
            var image = ImageHelper.LoadAndCreateImage(imageUrl, width);
            // Without an image there is nothing to attach the tap to, so the padding-only stack is
            // returned.
            if (image == null)
                return stackLayout;

            // By default, a TapGesture on an image is applying on the entire field.
            // so if we have text and an image, and tap on the image, this my result 
            // in a tap on the field, not the smallets component.
            image.GestureRecognizers.Add(tapgesture);

            // If we have a margin, add it
            if (addMargin)
                image.Margin = new Thickness(ypadding, 0, 0, 0);

            // Add to the stack
            stackLayout.Children.Add(image);
            return stackLayout;
        }


        public static BoxView CreateBoxView(double widthInICUnits)
        {
            var padding = new BoxView
            {
                WidthRequest = GetRealWidth(widthInICUnits),
            };
            return padding;
        }


        /// <summary>
        /// Spacing is zero so that only the explicit padding box separates items.
        /// </summary>
        static StackLayout CreateHorizontalStackLayout(double yPadding)
        {
            var result = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0,
            };

            // Add vertical padding
            if (yPadding > 0)
                result.Padding = new Thickness(0, yPadding, 0, 0);

            return result;
        }
    }


}
