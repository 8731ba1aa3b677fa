using Xamarin.Forms;

namespace welviRel.Controls
{
    /// <summary>
    /// A multi-line editor whose Android renderer applies MaxLength and its own padding.
    /// </summary>
    public class ICEditorInternal : Editor
    {
    }
}
