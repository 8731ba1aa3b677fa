using FreshMvvm;
using welviRel.Services;
using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// Base of the app's content pages: the tenant's settings, the signed-in state, and a veil that
    /// can cover the page's content.
    /// </summary>
    public class BaseiXingPage : ContentPage
    {
        protected IXApplicationSettings _applicationSettings;
        protected ILoginResult _loginResult;
        protected BoxView _securityVeil;

        public BaseiXingPage()
        {
            _applicationSettings = FreshIOC.Container.Resolve<IXApplicationSettings>();
            _loginResult = FreshIOC.Container.Resolve<ILoginResult>();
            _securityVeil = new BoxView { IsVisible = false };
        }
    }
}
