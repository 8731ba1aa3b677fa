/*
 * Code-behind for a page whose XAML is compiled at build time; construction only loads that
 * markup.
 */
using System.Runtime.CompilerServices;
using welviRel.ViewModels;
using Xamarin.Forms.Xaml;

namespace welviRel.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DialogPage
	{
		public DialogPage ()
		{
			// Named XAML elements stay unset until this call runs.
			InitializeComponent ();
		}
	}
}
