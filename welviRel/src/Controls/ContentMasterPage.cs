using Xamarin.Forms;

namespace welviRel.Controls
{
    /// <summary>
    /// A drawer page; its Android renderer hides the drawer icon.
    /// </summary>
    public class ContentMasterPage : MasterDetailPage
    {
    }
}
