/*
 * Holds a token reply deserialized with System.Text.Json. Each property maps to a snake_case JSON
 * key, and AccountId, Uid and Email carry provider-specific identity data. ExpiresIn and ExpiresAt
 * are linked: setting ExpiresIn recomputes ExpiresAt from the current clock, so whichever of the
 * two is assigned last decides the stored expiry.
 */
using System;
using System.Text.Json.Serialization;

namespace BrireBex.Core.Entity
{
    public class AccessTokenEntity
    {
        private string provider;
        private int expiresIn;
        private long expiresAt;
        private string tokenType;
        private string scopes;
        private string refreshToken;
        private string accessToken;

        // Dropbox : Account_id
        private string accountId;

        // Alfresco : Id Personal
        private string uid;

        // Alfresco : Email
        private string email;


        [JsonPropertyName("provider")]
        public string Provider { get => provider; set => provider = value; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn
        {
            get => expiresIn;
            set
            {
                expiresIn = value;
                // Date now + expiresIn
                long ts = (new DateTimeOffset(DateTime.Now)).ToUnixTimeSeconds();
                // Absolute expiry in Unix seconds: with the clock at T seconds and expiresIn 3600,
                // expiresAt becomes T + 3600. ToUnixTimeSeconds counts from UTC, so the local
                // offset of DateTime.Now does not shift the result.
                expiresAt = ts + expiresIn;
            }
        }

        [JsonPropertyName("expires_at")]
        public long ExpiresAt { get => expiresAt; set => expiresAt = value; }

        [JsonPropertyName("token_type")]
        public string TokenType { get => tokenType; set => tokenType = value; }

        [JsonPropertyName("scope")]
        public string Scopes { get => scopes; set => scopes = value; }

        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get => refreshToken; set => refreshToken = value; }

        [JsonPropertyName("access_token")]
        public string AccessToken { get => accessToken; set => accessToken = value; }

        [JsonPropertyName("account_id")]
        public string AccountId { get => accountId; set => accountId = value; }

        [JsonPropertyName("uid")]
        public string Uid { get => uid; set => uid = value; }

        [JsonPropertyName("email")]
        public string Email { get => email; set => email = value; }
    }
}
