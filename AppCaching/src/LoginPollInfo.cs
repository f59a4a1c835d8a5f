/*
 * Holds the poll endpoint and the token that is sent in the form body of each poll.
 */
using System.Text.Json.Serialization;

namespace App.Caching
{
    public class LoginPollInfo
    {
        [JsonPropertyName("token")]
        public string Token { get; set; }
        [JsonPropertyName("endpoint")]
        public string Endpoint { get; set; }
    }
}
