namespace welviRel.ViewModels
{
    /// <summary>
    /// One shared instance of each view model, created on first use (after App has registered the
    /// settings they read).
    /// </summary>
    public static class ViewModelLocator
    {
        static LoadingPageViewModel _loadingPageViewModel;
        static DialogPageViewModel _dialogPageViewModel;

        public static LoadingPageViewModel LoadingPageViewModel => _loadingPageViewModel ?? (_loadingPageViewModel = new LoadingPageViewModel());

        public static DialogPageViewModel DialogPageViewModel => _dialogPageViewModel ?? (_dialogPageViewModel = new DialogPageViewModel());
    }
}
