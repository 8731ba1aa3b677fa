using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace welviRel.Helpers
{
    public static class StringHelper
    {
        private static readonly CultureInfo _cultureEnglish = new CultureInfo("en-US");

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Unlike IsNullOrEmpty, a whitespace-only string counts as empty here.
        /// </summary>
        public static bool IsEmpty(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool HasValue(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        public static string ValueOrNull(this string val)
        {
            return string.IsNullOrEmpty(val) ? null : val;
        }

        /// <summary>
        /// Returns a distinct string instance with the same text; throws on null.
        /// </summary>
        public static string CreateNew(this string msg)
        {
            return new string(msg.ToCharArray());
        }

        public static string ErrorOrDefaultMsg(this string msg)
        {
            return !IsNullOrEmpty(msg) ? msg : "Network error";
        }

        /// <summary>
        /// Format msg with given arguments
        /// This is to avoid confusion with String.Format instance function.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatEx(this string msg, params object[] args)
        {
            return string.Format(msg, args);
        }

        /// <summary>
        /// Format based on English culture
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatExForEnglish(this string msg, params object[] args)
        {
            return string.Format(_cultureEnglish, msg, args);
        }

        public static string FixHtml(this string page)
        {
            // Only &nbsp; is removed; other entities stay.
            var newlineReplaceRegex = new Regex("&nbsp;");
            return newlineReplaceRegex.Replace(page, "");
        }

        public static string HtmltoText(this string value)
        {
            // Tags and &nbsp; are removed first, then runs of whitespace shrink to one space.
            // Example: "<b>a</b>&nbsp;  b" becomes "a b".
            var withoutTags = Regex.Replace(value, "<[^>]+>|&nbsp;", "").Trim();
            return Regex.Replace(withoutTags, @"\s{2,}", " ");
        }

        public static bool BothEmpty(string a, string b)
        {
            return string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b);
        }

        /// <summary>
        /// "12.5%" gives 0.125. Text that does not parse gives 0, and null throws. Parsing uses the
        /// current culture.
        /// </summary>
        public static double ConvertToPercentageValue(this string s)
        {
            var value = 0.0;
            var outOfHundred = s.Split(new[] { '%' });
            if (s.Length > 0 && double.TryParse(outOfHundred[0], out value))
                value /= 100;

            return value;
        }

        public static double GetDouble(this string s)
        {
            // Currency style accepts symbols, thousands separators and parentheses in the current
            // culture; anything unparsable becomes 0.
            if (!double.TryParse(s, NumberStyles.Currency, null, out double result))
                return 0.0;
            return result;
        }

        public static string ToPhone(this string phone)
        {
            if (IsNullOrEmpty(phone))
                return string.Empty;

            // Every non-digit is dropped first, so "(555) 123 4567" becomes "555-123-4567"; digit
            // strings of other lengths stay unformatted.
            var digitsOnly = Regex.Replace(phone, @"[^\d]", "");
            var cleanPhone = Regex.Replace(digitsOnly, @"^([\d]{3})\.?([\d]{3})\.?([\d]{4})$", "$1-$2-$3");
            return cleanPhone;
        }

        /// <summary>
        /// Depending on the platform return the data "As is" or add/remove ".ttf"
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string SolveFontFileName(this string file)
        {
            if (IsNullOrEmpty(file))
                return file;

            if (Path.HasExtension(file))
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Path.GetFileNameWithoutExtension(file);

                return file;
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return file;

                return file + ".ttf";
            }
        }
    }
}
