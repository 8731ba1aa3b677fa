using welviRel.Controls;

namespace welviRel.Pages
{
    /// <summary>
    /// Base of the app's drawer page.
    /// </summary>
    public class BaseiXingDrawerPage : ContentMasterPage
    {
    }
}
