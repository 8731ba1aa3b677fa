/*
 * Turns text containing HTML anchor tags into a FormattedString for a TapLabel binding.
 * ProcessString splits the text into alternating plain and link sections, and CreateSpan makes one
 * span for each. Link spans get blue underlined styling and a tap recognizer. All of those
 * recognizers share one command, which calls TapOn on the bound label with the section's link.
 * Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using welviRel.Controls;

namespace welviRel.Helpers
{
    public class HtmlLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var formattedString = new FormattedString();

            // A null value, as before the bound data loads, is shown as empty text.
            foreach (var section in ProcessString((string)value ?? string.Empty))
            {
                // The parameter must be a Binding, or the cast throws. A Source that is not a
                // TapLabel gives a null label.
                var label = ((Binding)parameter).Source as TapLabel;
                formattedString.Spans.Add(CreateSpan(section, label));
            }

            return formattedString;
        }

        private Span CreateSpan(StringSection section, TapLabel label)
        {
            var span = new Span { Text = section.Text };

            // A section with an empty or missing href stays plain text.
            if (!string.IsNullOrEmpty(section.Link))
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = _navigationCommand,
                    CommandParameter = new TapParameters(label, section.Link)
                });

                span.TextColor = Color.Blue;
                span.TextDecorations = TextDecorations.Underline;
            }
            return span;
        }

        public IList<StringSection> ProcessString(string rawText)
        {
            // The lazy quantifiers end each match at the first closing tag. Singleline lets an
            // anchor span line breaks. Nested anchors are not handled.
            var aMatches = Regex.Matches(rawText, @"(<a.*?>.*?</a>)", RegexOptions.Singleline);
            var sections = new List<StringSection>();

            int lastIndex = 0;
            foreach (Match match in aMatches)
            {
                // This holds the text before the anchor. It is empty when the text starts with an
                // anchor or two anchors are adjacent.
                sections.Add(new StringSection
                {
                    Text = rawText.Substring(lastIndex, match.Index - lastIndex)
                });

                // Example: in "ab<a href='x'>c</a>d" the match starts at 2 with length 17, so
                // lastIndex becomes 19 and the tail is "d".
                lastIndex = match.Index + match.Length;

                // The link is the non-space text after href= and a quote, up to the next quote.
                // The visible text is the anchor with every tag stripped.
                sections.Add(new StringSection
                {
                    Link = Regex.Match(match.Value, "(?<=href=[\\\",\\'])[\\S]+?(?=[\\\"\\'])").Value,
                    Text = Regex.Replace(match.Value, "<.*?>", String.Empty)
                });
            }

            // With n anchors the list always holds 2n+1 sections, so text with no anchors yields
            // one section.
            sections.Add(new StringSection
            {
                Text = rawText.Substring(lastIndex)
            });

            return sections;
        }

        public class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
        }

        public class TapParameters
        {
            public TapParameters(TapLabel label, string link)
            {
                TapLabel = label;
                Link = link;
            }

            public TapLabel TapLabel { get; }
            public string Link { get; }
        }

        /// <summary>
        /// This single instance serves every link span, since TapParameters carries both the label
        /// and the link.
        /// </summary>
        private ICommand _navigationCommand = new Command<TapParameters>(lbl => lbl.TapLabel.TapOn(lbl.Link));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
