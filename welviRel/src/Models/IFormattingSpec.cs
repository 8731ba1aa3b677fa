using Xamarin.Forms;

namespace welviRel.Models
{
    /// <summary>
    /// Colours and font sizes for text built in code.
    /// </summary>
    public interface IFormattingSpec
    {
        Color TitleColor { get; }

        double TitleFontSize { get; }

        Color TextColor { get; }

        double TextFontSize { get; }
    }
}
