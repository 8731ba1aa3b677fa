using System.Collections.Generic;
using Newtonsoft.Json;

namespace welviRel.Models
{
    /// <summary>
    /// An object from the site. JSON fields with no property of their own are kept in Fields.
    /// </summary>
    public class BaseEcdObject
    {
        [JsonExtensionData]
        public IDictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// The field's text, or defaultValue when the field is missing or null.
        /// </summary>
        public string GetStringField(string key, string defaultValue)
        {
            if (key != null && Fields != null && Fields.TryGetValue(key, out var value) && value != null)
            {
                return value.ToString();
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// An answer from the site that says whether the request succeeded.
    /// </summary>
    public class BaseEcdStatusObject : BaseEcdObject
    {
        public bool SuccessStatus { get; set; }
    }

    /// <summary>
    /// An answer from the site that carries its data as one dictionary.
    /// </summary>
    public class BaseDictionaryEcdObject : BaseEcdStatusObject
    {
        public IDictionary<string, object> SingletonData { get; set; }
    }
}
