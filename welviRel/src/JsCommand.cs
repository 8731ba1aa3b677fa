/*
 * Models one command message read from JSON: a command name, expected to match one of the string
 * constants below, plus its parameters. Title, back button and nav text color each come as a
 * set/reset pair, while the tab bar commands have no reset.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace welviRel
{
    public class JsCommand
    {

        public const string SetTitle = "set_title";
        public const string ResetTitle = "reset_title";

        public const string SetBackButton = "set_back_button";
        public const string ResetBackButton = "reset_back_button";

        public const string SetNavTextColor = "set_nav_text_color";
        public const string ResetNavTextColor = "reset_nav_text_color";

        public const string TabBarVisibility = "tabbar_visibility";

        public const string TabBarSelect = "tabbar_select";

        [JsonProperty("command")]
        public string Command { get; set; }

        /// <summary>
        /// Parameters are kept as one raw string, so any structured payload needs its own parsing.
        /// </summary>
        [JsonProperty("parameters")]
        public string Parameter { get; set; }
    }
}
