/*
 * Holds a signed-in user's profile as deserialized from JSON, together with the AccessTokenEntity
 * that authenticates them. Name, Id, Login and Provider map to same-named lowercase JSON keys.
 * AccessToken has no JsonPropertyName, so its JSON name comes from whatever serializer options are
 * in use.
 */
using System.Text.Json.Serialization;

namespace BrireBex.Core.Entity
{
    public class UserEntity
    {

        private string name;
        private string profilePicture;
        private string id;
        private string login;
        private string provider;

        private AccessTokenEntity accessToken;

        [JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The JSON key is "picture", not "profilePicture", so a payload that uses the longer key
        /// leaves this property unset.
        /// </summary>
        [JsonPropertyName("picture")]
        public string ProfilePicture
        {
            get
            {
                return profilePicture;
            }

            set
            {
                profilePicture = value;
            }
        }

        [JsonPropertyName("id")]
        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        [JsonPropertyName("login")]
        public string Login
        {
            get
            {
                return login;
            }

            set
            {
                login = value;
            }
        }

        [JsonPropertyName("provider")]
        public string Provider { get => provider; set => provider = value; }

        public AccessTokenEntity AccessToken { get => accessToken; set => accessToken = value; }
    }
}
