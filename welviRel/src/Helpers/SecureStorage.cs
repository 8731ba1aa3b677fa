/*
 * Saves, finds and deletes a user account in Xamarin.Essentials SecureStorage, stored as JSON
 * under a caller-chosen service id. UserAccount keeps its password as the "Password" entry of its
 * Properties dictionary, not in a field of its own. FindAccount gives null when the stored text
 * cannot be deserialized.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace welviRel.Helpers
{
    public class UserAccount
    {
        public string Username { get; set; }

        public string Password
        {
            get
            {
                // An account with no such entry reports an empty password instead of throwing.
                return !Properties.ContainsKey(nameof(Password)) ? string.Empty : Properties[nameof(Password)];
            }
            set
            {
                Properties[nameof(Password)] = value;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> Properties { get; private set; }


        public UserAccount() : this("", (System.Collections.Generic.IDictionary<string, string>)null)
        {
        }

        public UserAccount(string username) : this(username, (System.Collections.Generic.IDictionary<string, string>)null)
        {
        }

        public UserAccount(string username, string password) : this(username, (System.Collections.Generic.IDictionary<string, string>)null)
        {
            // The password is written after the delegated constructor has run, since that
            // constructor creates Properties.
            Properties[nameof(Password)] = password;
        }

        public UserAccount(string username, System.Collections.Generic.IDictionary<string, string> properties)
        {
            Username = username;
            // Copies the given entries, so later changes to the caller's dictionary do not reach
            // this account. A null dictionary yields an empty one.
            Properties = properties == null ? new System.Collections.Generic.Dictionary<string, string>() : new System.Collections.Generic.Dictionary<string, string>(properties);
        }
    }

    public static class SecureStorageAccountStore
    {
        public static async Task SaveAsync(UserAccount account, string serviceId)
        {
            var json = JsonConvert.SerializeObject(account);
            await SecureStorage.SetAsync(serviceId, json);
        }

        public static bool Delete(string serviceId)
        {
            return SecureStorage.Remove(serviceId);
        }

        public static async Task<UserAccount> FindAccount(string serviceId)
        {
            var json = await SecureStorage.GetAsync(serviceId);
            // A failed deserialization returns null here instead of throwing to the caller.
            try
            {
                return JsonConvert.DeserializeObject<UserAccount>(json);
            }
            catch
            {
                return null

                    ;
            }
        }
    }
}
