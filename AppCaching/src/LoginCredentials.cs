/*
 * Holds the credentials that a successful poll returns; the JSON names map to the three
 * properties.
 */
using System.Text.Json.Serialization;

namespace App.Caching
{
    public class LoginCredentials
    {
        [JsonPropertyName("server")]
        public string Server { get; set; }
        [JsonPropertyName("loginName")]
        public string LoginName { get; set; }
        [JsonPropertyName("appPassword")]
        public string AppPassword { get; set; }
    }
}
