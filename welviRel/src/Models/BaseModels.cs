/*
 * Data models for login results and menus. MfaValidateTokenResponse reads its token from the
 * inherited SingletonData and carries a LoginResultNew. Most of that result's fields are plain
 * strings, and only RequiresMFA and DisableRememberDevice are flags. SimpleMenuItem is
 * data-contract serializable, nests child items through subMenu, and builds its Url by prefixing
 * link with IC.BaseHostUrl.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welviRel.Models
{
    public class MfaValidateTokenResponse : BaseDictionaryEcdObject
    {
        /// <summary>
        /// Missing data or a missing key gives an empty string, while a value that is not a string
        /// gives null.
        /// </summary>
        public string Token => SingletonData != null && SingletonData.ContainsKey("Token") ? SingletonData["Token"] as string : string.Empty;
        public LoginResultNew loginResult { get; set; }
    }

    public class LoginResultNew
    {
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        public string InterstitialPage { get; set; }
        public string SerializedMenu { get; set; }
        public string UserInfo { get; set; }
        public string TenantName { get; set; }
        public string AppVersion { get; set; }
        public string BrandingVersion { get; set; }
        public string AuthenticationToken { get; set; }
        public string AuthenticationMessage { get; set; }
        public string ErrorMessage { get; set; }
        public string InternalSSOFormHTML { set; get; }
        public bool RequiresMFA { get; set; }
        public bool DisableRememberDevice { get; set; }
        public string MultiInterstitialPages { get; set; }
    }

    [DataContract]
    [System.Diagnostics.DebuggerDisplay("{label} - icon:'{icon}', fa:'{fontAwesomeIcon}', hmi:'{hamburgerMenuImage}'")]
    public class SimpleMenuItem
    {
        /// <summary>
        /// Action name that marks a menu entry as the logout item.
        /// </summary>
        public const string LogoutMenuAction = "LogOutAction";

        [DataMember]
        public string name;
        [DataMember]
        public string fontAwesomeIcon;
        [DataMember]
        public string icon;
        [DataMember]
        public string label;
        [DataMember]
        public string shortTitle;
        [DataMember]
        public string hamburgerMenuImage;
        [DataMember]
        public string link;
        [DataMember]
        public string selectedIcon;

        /// <summary>
        /// Items of the same type, so menus nest to any depth.
        /// </summary>
        [DataMember]
        public List<SimpleMenuItem> subMenu;

        /// <summary>
        /// Only name, label and fontAwesomeIcon are set here. The other members stay null until
        /// assigned or deserialized.
        /// </summary>
        public SimpleMenuItem(string name, string label, string fontAwesomeIcon)
        {
            this.name = name;
            this.label = label;
            this.fontAwesomeIcon = fontAwesomeIcon;
        }

        /// <summary>
        /// Plain concatenation: a link of "/home" is appended directly to the base URL, and a null
        /// link yields just the base URL.
        /// </summary>
        public string Url => $"{IC.BaseHostUrl}{link}";
    }
}
