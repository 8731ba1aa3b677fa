/*
 * Builds the loading overlay in code and binds each view to the shared loading view model, so
 * changing that model's properties changes the overlay without touching the page. The page
 * background, a framed box, and a spinner, an image and a text inside the box are each bound by
 * property name. Using nameof keeps the bindings in step with LoadingPageViewModel's names.
 */
using welviRel.ViewModels;
using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// The loading overlay: a box with a spinner or an image, and a text, bound to
    /// ViewModelLocator.LoadingPageViewModel.
    /// </summary>
    public class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Child views inherit this binding context through Content, so the bindings below need
            // no source of their own.
            BindingContext = ViewModelLocator.LoadingPageViewModel;
            this.SetBinding(BackgroundColorProperty, nameof(LoadingPageViewModel.BackgroundColor));

            var activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
            // Visibility and running are bound to the same property, so a hidden spinner also
            // stops animating.
            activityIndicator.SetBinding(IsVisibleProperty, nameof(LoadingPageViewModel.ActivityIndicatorVisible));
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(LoadingPageViewModel.ActivityIndicatorVisible));
            // The spinner takes the text colour, not a colour of its own.
            activityIndicator.SetBinding(ActivityIndicator.ColorProperty, nameof(LoadingPageViewModel.TextColor));

            var image = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center };
            image.SetBinding(IsVisibleProperty, nameof(LoadingPageViewModel.ImageVisible));
            image.SetBinding(Image.SourceProperty, nameof(LoadingPageViewModel.ImageName));
            image.SetBinding(WidthRequestProperty, nameof(LoadingPageViewModel.ImageWidth));
            image.SetBinding(HeightRequestProperty, nameof(LoadingPageViewModel.ImageHeight));

            var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            label.SetBinding(IsVisibleProperty, nameof(LoadingPageViewModel.ShowText));
            label.SetBinding(Label.TextProperty, nameof(LoadingPageViewModel.Text));
            label.SetBinding(Label.TextColorProperty, nameof(LoadingPageViewModel.TextColor));

            var box = new Frame
            {
                Padding = 12,
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Spacing = 12,
                    Children = { activityIndicator, image, label }
                }
            };
            box.SetBinding(BackgroundColorProperty, nameof(LoadingPageViewModel.BoxColor));
            box.SetBinding(Frame.HasShadowProperty, nameof(LoadingPageViewModel.HasShadow));
            box.SetBinding(WidthRequestProperty, nameof(LoadingPageViewModel.BoxWidth));

            Content = box;
        }
    }
}
