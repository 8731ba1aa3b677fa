/*
 * Carries back-button settings read from JSON: label text, a Font Awesome flag and a color string.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace welviRel
{
    public class JsBackButtonParameter
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("is_font_awesome")]
        public bool FontAwesome { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }
    }
}
