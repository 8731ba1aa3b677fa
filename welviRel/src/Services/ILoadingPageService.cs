using System.Threading.Tasks;
using Xamarin.Forms;

namespace welviRel.Services
{
    /// <summary>
    /// The platform's loading overlay and its modal dialog.
    /// </summary>
    public interface ILoadingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage);

        void ShowLoadingPage(string msg = null);

        void HideLoadingPage();

        bool LoadingPageShowing();

        void InitDialogPage(ContentPage dialogPage = null);

        Task ShowDialog(string title, string msg, string button);

        Task ShowDialog(string msg, string button);

        /// <summary>
        /// True when the user taps the ok button, false for the cancel button.
        /// </summary>
        Task<bool> ShowDialog(string title, string msg, string okButton, string cancelButton);
    }
}
