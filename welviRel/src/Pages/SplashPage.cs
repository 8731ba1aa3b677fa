using welviRel.Services;
using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// The first page App shows: the loading image while the tenant's settings load, then the
    /// drawer page. When the tenant can't be reached, a dialog offers to try again.
    /// </summary>
    public class SplashPage : ContentPage
    {
        bool _loading;

        public SplashPage()
        {
            Content = new Image { Source = IC.LoadingImage, Aspect = Aspect.AspectFill };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadSettings();
        }

        async void LoadSettings()
        {
            if (_loading)
            {
                return;
            }
            _loading = true;
            while (!await MetadataService.LoadAsync())
            {
                await DisplayAlert(ParseHelper.GetMsgOrDefault(MsgId.SplashPageErrTitle),
                    ParseHelper.GetMsgOrDefault(MsgId.SplashPageErrBody),
                    ParseHelper.GetMsgOrDefault(MsgId.SplashPageErrOkText));
            }
            ((App)Application.Current).SetupBasedOnMetadata(MetadataService.AppSettings);
            Application.Current.MainPage = new MainDrawerPage();
        }
    }
}
