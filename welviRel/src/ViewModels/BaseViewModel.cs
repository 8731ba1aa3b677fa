/*
 * Base view model holding shared bindable state (busy flag, title, icon) and drawer-header values
 * read from the application settings resolved from the FreshMvvm container. Outside design mode,
 * every instance subscribes to the "LoginStateChanged" message and reacts by calling the
 * overridable OnNeedClear hook. Derived view models use Raise, RaiseChanges or RaiseAll to push
 * change notifications for computed properties whose values are not stored in backing fields.
 */
using System;
using Xamarin.Forms;
using welviRel.Helpers;
using welviRel.Services;

namespace welviRel.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
		public BaseViewModel()
		{
            // In design mode AppSettings stays null and nothing is subscribed, so members reading
            // AppSettings must not be evaluated there.
            if (!DesignMode.IsDesignModeEnabled)
            {
                AppSettings = FreshMvvm.FreshIOC.Container.Resolve<IXApplicationSettings>();
                // The subscription is keyed on IC.MC as sender and the "LoginStateChanged" message
                // name; a send must use both to reach OnNeedClear.
                MessagingCenter.Subscribe<MC>(IC.MC, "LoginStateChanged", (sender) =>
                {
                    OnNeedClear();
                });
            }
		}

        public IXApplicationSettings AppSettings { get; private set; }

        bool isBusy = false;
        public bool IsBusy
		{
			get { return isBusy; }
			set { SetProperty (ref isBusy, value); }
		}

		string title = string.Empty;
		public string Title
		{
			get { return title; }
			set { SetProperty (ref title, value); }
		}

		string icon = null;
		public string Icon {
			get { return icon; }
			set { SetProperty (ref icon, value); }
		}

        public string FullName => IC.FullName;

        public string Email => IC.Email;

        public bool DrawerLogoVisible => !AppSettings.drawerHeaderLogoHidden;

        public bool FullNameVisible => !AppSettings.drawerHeaderNameHidden;

        public bool EmailVisible => !AppSettings.drawerHeaderEmailHidden;

        public string DrawerHeaderLogo => AppSettings.drawerHeaderLogoImage;

        public LayoutOptions DrawerHeaderLogoAlignment
        {
            get
            {
                // Matching is case-insensitive through ToLower, so "Left" maps to Start; an unset
                // value or anything other than left, right or center falls back to FillAndExpand.
                if (AppSettings.drawerHeaderLogoAlignment.HasValue())
                {
                    switch (AppSettings.drawerHeaderLogoAlignment.ToLower())
                    {
                        case "left": return LayoutOptions.Start;
                        case "right": return LayoutOptions.End;
                        case "center": return LayoutOptions.Center;
                    }
                }
                return LayoutOptions.FillAndExpand;
            }
        }
        /// <summary>
        /// Heights below 1 map to -1, so a setting of 0 yields -1 while 48 stays 48.
        /// </summary>
        public int DrawerHeaderLogoHeight => AppSettings.drawerHeaderLogoHeight >= 1 ? AppSettings.drawerHeaderLogoHeight : -1;
        public int DrawerHeaderLogoPaddingX => AppSettings.drawerHeaderLogoPaddingX;
        public int DrawerHeaderLogoPaddingRight => AppSettings.drawerHeaderLogoPaddingRight;
        public int DrawerHeaderLogoPaddingTop => AppSettings.drawerHeaderLogoPaddingTop;
        public int DrawerHeaderLogoPaddingBottom => AppSettings.drawerHeaderLogoPaddingBottom;
        public bool DrawerHeaderLogoHidden => AppSettings.drawerHeaderLogoHidden;
        public Color BarBackgroundColor => IC.BarBackgroundColor;

        public Color MenuIconColor => IC.MenuIconColor;

        public Color MenuTextColor => IC.MenuTextColor;

        /// <summary>
        /// Empty by default; derived classes override it to reset their own state when the login
        /// state changes.
        /// </summary>
        public virtual void OnNeedClear()
        {
            
        }

        public void Raise(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Splits on ';' and raises one notification per piece, so "Title;Icon" raises two; a
		/// trailing ';' adds one with an empty name, and null input throws.
		/// </summary>
		public void RaiseChanges(string properties)
		{
			foreach (var property in properties.Split(';'))
			{
				OnPropertyChanged(property);
			}
		}

		/// <summary>
		/// Reflection on the runtime type, so public properties declared by derived classes are
		/// notified too.
		/// </summary>
		public void RaiseAll()
		{
			var properties = GetType().GetProperties();
			foreach (var property in properties)
			{
				OnPropertyChanged(property.Name);
			}
		}
    }
}
