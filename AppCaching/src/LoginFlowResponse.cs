/*
 * Holds the first login-flow reply: the browser login URL and the poll details.
 */
using System.Text.Json.Serialization;

namespace App.Caching
{
    public class LoginFlowResponse
    {
        [JsonPropertyName("poll")]
        public LoginPollInfo Poll { get; set; }

        [JsonPropertyName("login")]
        public string Login { get; set; }
    }
}
