/*
 * Provides a Xamarin.Forms Label that draws icons by setting its font family to the FontAwesome
 * typeface and its text to one character taken from the static string table below. Callers pick a
 * glyph string such as FontAwesomeIcon.Search and either pass it to the constructor or assign it
 * to Text later. Beyond that, the control behaves as an ordinary Label.
 */
using Xamarin.Forms;

namespace welviRel.Controls
{
    public class FontAwesomeIcon : Label
    {
        /// <summary>
        /// Both constructors assign this family name, and the glyph strings depend on the platform
        /// resolving it to a font that contains them.
        /// </summary>
        public const string Typeface = "FontAwesome";

        /// <summary>
        /// These are mutable static fields, each holding one character. Several names share a code
        /// point, for example Close and Cancel, HeartFilled and Favorites, and Contacts and
        /// Attendees.
        /// </summary>
        public static string Close = "\uF00D";
        public static string Search = "\uF002";
        public static string Mail = "\uF003";
        public static string Phone = "\uF095";
        public static string Plus = "\uF067";
        public static string Heart = "\uF08A";
        public static string HeartFilled = "\uF004";
        public static string Post = "\uF1D8";
        public static string Feed = "\uF03A";
        public static string Favorites = "\uF004";
        public static string CommunitySearches = "\uF0C0";
        public static string NewPost = "\uF044";
        public static string Menu = "\uF0C9";
        public static string Cancel = "\uF00D";
        public static string Gear = "\uF013";
        public static string About = "\uF05A";
        public static string Logout = "\uF08B";
        public static string Contacts = "\uF2B9";
        public static string ContactProfile = "\uF2BE";
        public static string AddPhoto = "\uF030";
        public static string Bookmark = "\uF097";
        public static string BookmarkFilled = "\uF02E";
        public static string Sort = "\uF0DC";
        public static string SortDescending = "\uF0DD";
        public static string SortAscending = "\uF0DE";
        public static string SortAlphaAscending = "\uF15D";
        public static string SortAlphaDescending = "\uF15E";
        public static string Edit = "\uF040";
        public static string ExclamationTriangle = "\uF071";
        public static string More = "\uF141";

        public static string Attendees = "\uF2B9";
        public static string Companies = "\uF19C";
        public static string ICTeam = "\uF1D0";
        public static string Sponsors = "\uF2B5";
        public static string Agenda = "\uF073";
        public static string PresentationRequests = "\uF271";
        public static string Locations = "\uF041";
        public static string Markets = "\uF201";
        public static string WatchList = "\uF06E";

        public FontAwesomeIcon()
        {
            FontFamily = Typeface;
        }

        /// <summary>
        /// A call with no argument binds to the parameterless constructor instead of this one.
        /// Passing null leaves Text null, so the label shows nothing until Text is set.
        /// </summary>
        public FontAwesomeIcon(string fontAwesomeIcon = null)
        {
            FontFamily = Typeface;
            Text = fontAwesomeIcon;
        }
    }
}
