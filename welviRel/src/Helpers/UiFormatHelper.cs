using System;
using System.Text.RegularExpressions;
using welviRel.Models;
using Xamarin.Forms;

namespace welviRel.Helpers
{
    public static class UiFormatHelper
    {
        // Display: rounded to the nearest dollar
        public static string FormatToDisplay(this double value)
        {
            // Rounds to whole units with the current culture's group separator.
            return "{0:#,##0}".FormatEx(value);
        }

        // For percentages and prices. Tries to give a minimum of significance (4 digits)
        public static string FormatToGoodFloatingPoint(this double value)
        {
            // Add a # for each significative comma
            var valueComma = string.Empty;
            // Each threshold the value falls below adds one decimal place, so small values keep
            // significant digits. Example: 0.05 allows three decimals, 0.0123%. Negative values
            // pass every test and get five.
            if (value < 10)
                valueComma += "#";
            if (value < 0.1)
                valueComma += "#";
            if (value < 0.01)
                valueComma += "#";
            if (value < 0.001)
                valueComma += "#";

            // The value is printed as given followed by "%"; it is not multiplied by 100.
            return ("{0:#,##0.#" + valueComma + "}%").FormatEx(value);
        }
        
        /// <summary>
        /// 4 Maximum
        /// Examples:
        ///   value = 1 : FormatToMoney = 1.00
        ///   value = 10 : FormatToMoney = 10.00
        ///   value = 100 : FormatToMoney = 100.00
        ///   value = 0.1 : FormatToMoney = 0.10
        ///   value = 0.01 : FormatToMoney = 0.01
        ///   value = 0.001 : FormatToMoney = 0.001
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string FormatToMoney(this double value)
        {
            // Add a # for each significative comma
            var valueComma = string.Empty;
            // Two decimals always, up to four below 1 and up to three below 10. Example: 5.1234
            // gives "5.123".
            if (value < 1)
                valueComma += "#";
            if (value < 10)
                valueComma += "#";

            return ("{0:#,##0.00" + valueComma + "}").FormatEx(value);
        }
        
        // Meant for chart
        public static string FormatToMoneyOneDigit(this double value)
        {
            return "{0:#,##0.0}".FormatEx(value);
        }

        public static string FormatToMoneyNoDigits(this double value)
        {
            return "{0:#,##0}".FormatEx(value);
        }
        
        public static string FormatToValueWithBorM(this double value)
        {
            // Values of a million or less are shown in thousands, so 500 gives "0.50K".
            if (value > 1000000000)
                return "{0:#,##0.00}B".FormatEx(value / 1000000000);
            if (value > 1000000)
                return "{0:#,##0.00}M".FormatEx(value / 1000000);
            return "{0:#,##0.00}K".FormatEx(value / 1000);
        }

        public static string FormatToValueWithKorM(this double value)
        {
            // The thresholds sit just under the boundary so 999999 shows "1.0M" instead of
            // "1,000.0K".
            if (value >= 999999)
                return "{0:#,##0.0}M".FormatEx(value / 1000000);
            if (value >= 999)
                return "{0:#,##0.0}K".FormatEx(value / 1000);
            return "{0:##0.0}".FormatEx(value);
        }

        public static string ToReadableString(this TimeSpan span)
        {
            // Duration() only decides which parts appear; the printed numbers keep the span's
            // sign.
            var formattedSpan = string.Format("{0}{1}{2}{3}",
                span.Duration().Days > 0 ? string.Format("{0:0} days, ", span.Days) : string.Empty,
                span.Duration().Hours > 0 ? string.Format("{0:0} hours, ", span.Hours) : string.Empty,
                span.Duration().Minutes > 0 ? string.Format("{0:0} minutes, ", span.Minutes) : string.Empty,
                span.Duration().Seconds > 0 ? string.Format("{0:0}s", span.Seconds) : string.Empty);

            if (formattedSpan.EndsWith(", "))
                formattedSpan = formattedSpan.Substring(0, formattedSpan.Length - 2);

            // Under 100 seconds the whole span becomes total seconds, so 90 seconds reads "90s",
            // not "1 minutes, 30s"; negative spans always land here.
            if (span.TotalSeconds < 100)
                formattedSpan = string.Format("{0:0}s", span.TotalSeconds);

            if (string.IsNullOrEmpty(formattedSpan))
                formattedSpan = "0 seconds";

            return formattedSpan;
        }

        /// <summary>
        /// Clean response so it can be parsed
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static string ClearECDResponse(this string response)
        {
            // there should be no quotes in the response
            // if there are, from server side someone did not escape
            // their backslash correctly
            // We changed the REGEX completely. It was removing an empty \r\n everytime 
            // Difference is we added the " at the end the first time
            var regex1 = new Regex(@"\\r\\n");
            // Removes the literal two-character sequences \r\n, not real line breaks.
            var cleanUpString1 = regex1.Replace(response, "");

            // Difference : Starts with " not :" (probably empty \r\n)
            var regex2 = new Regex(@":""\[");
            // Unquotes an array that the server sent as a string value, ":"[..." becoming ":[...".
            var cleanUpString2 = regex2.Replace(cleanUpString1, ":[");

            // Here ends the array with a " not with a ", not the same
            var regex3 = new Regex(@"]"",");
            // Closing counterpart of the step before; it drops the quote after every "]" followed
            // by a comma.
            var cleanUpString3 = regex3.Replace(cleanUpString2, "],");

            var regex4 = new Regex(@"\\\\'");
            // Turns an escaped backslash before an apostrophe into a single backslash.
            var cleanUpString4 = regex4.Replace(cleanUpString3, "\\'");

            return cleanUpString4;
        }


        public static string GetUserField(this UserInfo user, string key)
        {
            // A null user gives an empty string.
            return (user != null) ? user.GetStringField(key, "") : string.Empty;
        }
    }
}
