#pragma warning disable 1591
// The Resource class that a Xamarin.Android build makes from Resources/layout (ids as aapt numbers them).

namespace SolsaTor.Droid
{
	public partial class Resource
	{
		public partial class Id
		{
			// aapt resource value: 0x7F0A0000
			public const int sliding_tabs = 2131361792;
			// aapt resource value: 0x7F0A0001
			public const int toolbar = 2131361793;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7F0C0000
			public const int Tabs = 2131492864;
			// aapt resource value: 0x7F0C0001
			public const int Toolbars = 2131492865;
		}
	}
}
#pragma warning restore 1591
