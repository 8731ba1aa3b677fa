/*
 * Backs a custom dialog with a title, body and one or two buttons, taking colors, sizes and font
 * attributes from application settings with fixed fallbacks. Setup fills in the texts and click
 * actions, then re-raises every property so the computed values depending on them refresh. Each
 * button's command calls whatever action is registered at click time, and register and reset
 * methods replace or clear those actions.
 */
using System;
using System.Windows.Input;
using welviRel.Helpers;
using Xamarin.Forms;

namespace welviRel.ViewModels
{
    public class DialogPageViewModel : BaseViewModel
    {
        public Color BackgroundColor => ParseHelper.GetColor(AppSettings.dialogPageBackgroundColor, "#AA000000");

        public Color BoxColor => ParseHelper.GetColor(AppSettings.dialogPageBoxColor, "#C6D1E0");

        /// <summary>
        /// Shadow follows box alpha: a box color like "#00C6D1E0" has alpha 0 and disables the
        /// shadow.
        /// </summary>
        public bool HasShadow => BoxColor.A != 0;

        public double BoxWidth => ParseHelper.GetDouble(AppSettings.dialogPageBoxWidth, 200);

        /// <summary>
        /// Always true in design mode, so the title area shows in the designer even without text.
        /// </summary>
        public bool ShowTitle => DesignMode.IsDesignModeEnabled || !StringHelper.IsNullOrEmpty(TitleText);

        public Color TitleColor => ParseHelper.GetColor(AppSettings.dialogPageTitleTextColor, Color.Black);

        public FontAttributes TitleFontAttributes => ParseHelper.GetFontAttributes(AppSettings.dialogPageTitleFontAttributes, FontAttributes.Bold);

        public Color BodyColor => ParseHelper.GetColor(AppSettings.dialogPageBodyTextColor, Color.Black);

        public Color Button1TextColor => ParseHelper.GetColor(AppSettings.dialogPageButton1TextColor, "#007aff");

        public Color Button2TextColor => ParseHelper.GetColor(AppSettings.dialogPageButton2TextColor, "#007aff");

        /// <summary>
        /// Button backgrounds default to the box color, so unconfigured buttons blend into the box.
        /// </summary>
        public Color Button1BackgroundColor => ParseHelper.GetColor(AppSettings.dialogPageButton1BackgroundColor, BoxColor);

        public Color Button2BackgroundColor => ParseHelper.GetColor(AppSettings.dialogPageButton2BackgroundColor, BoxColor);

        /// <summary>
        /// A dialog shows two buttons only when Button2Text is non-empty; Button1 always shows
        /// because its text falls back to "Ok".
        /// </summary>
        public bool ShowOneButton => StringHelper.IsNullOrEmpty(Button2Text);
        public bool ShowTwoButtons => !ShowOneButton;

        public double BoxCornerRadius => ParseHelper.GetDouble(AppSettings.dialogPageBoxCornerRadius, 10);

        System.Action _button1ClickHandler;
        System.Action _button2ClickHandler;

        private string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set { SetProperty(ref _titleText, value); }
        }

        private string _bodyText;

        public string BodyText
        {
            get { return _bodyText; }
            set { SetProperty(ref _bodyText, value); }
        }

        private string _button1Text;
        public string Button1Text
        {
            // A null or empty label reads back as "Ok", while the backing field keeps what was
            // assigned.
            get { return string.IsNullOrEmpty(_button1Text) ? "Ok" : _button1Text; }
            set { SetProperty(ref _button1Text, value); }
        }

        private string _button2Text;
        public string Button2Text
        {
            get { return _button2Text; }
            set { SetProperty(ref _button2Text, value); }
        }

        public ICommand Button1ClickedCommand { get; }
        public ICommand Button2ClickedCommand { get; }

        public DialogPageViewModel()
        {
            // Handlers are read at click time, so a later register or reset changes what a click
            // runs; with no handler the click does nothing.
            Button1ClickedCommand = new Command(() => _button1ClickHandler?.Invoke());
            Button2ClickedCommand = new Command(() => _button2ClickHandler?.Invoke());
        }

        public void RegisterButton1ClickedHandler(System.Action handler) => _button1ClickHandler = handler;

        public void RegisterButton2ClickedHandler(System.Action handler) => _button2ClickHandler = handler;

        public void ResetButton1ClickedHandler() => _button1ClickHandler = null;

        public void ResetButton2ClickedHandler() => _button2ClickHandler = null;

        /// <summary>
        /// Passing null for a handler clears it, since both are assigned unconditionally.
        /// </summary>
        public void Setup(string title, string msg, string button1, string button2,
            System.Action button1Handler,
            System.Action button2Handler)
        {
            TitleText = title;
            BodyText = msg;
            Button1Text = button1;
            Button2Text = button2;

            RegisterButton1ClickedHandler(button1Handler);
            RegisterButton2ClickedHandler(button2Handler);

            // Needed because the text setters notify only their own property, leaving ShowTitle,
            // ShowOneButton and ShowTwoButtons stale otherwise.
            RaiseAll();
        }
    }
}
