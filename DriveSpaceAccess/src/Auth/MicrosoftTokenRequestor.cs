using System.Collections.Generic;
using System.Net.Http;
using BrireBex.Core.Entity;
using BrireBex.Core.Requestor;
using Microsoft.Extensions.Logging;

namespace Auth
{
    /// <summary>
    /// microsoft認証リクエスター
    /// </summary>
    public class MicrosoftTokenRequestor : AccessTokenRequestor
    {
        private const string TokenEndpoint = "https://login.microsoftonline.com/common/oauth2/v2.0/token";

        private string redirectUri = string.Empty;
        private string[] delegatedPermissions;

        /// <summary>
        /// I M i c r o s o f t R e q u e s t o r
        /// </summary>
        /// <param name="httpClient">h t t p  c l i e n t</param>
        /// <param name="redirectUri">r e d i r e c t  u r i</param>
        public MicrosoftTokenRequestor(HttpClient httpClient, string redirectUri)
            : this(httpClient, redirectUri, DriveSpaceAccess.AuthScopes.DefaultScopes)
        {
        }

        /// <summary>
        /// I M i c r o s o f t R e q u e s t o r
        /// </summary>
        /// <param name="httpClient">h t t p  c l i e n t</param>
        /// <param name="redirectUri">r e d i r e c t  u r i</param>
        /// <param name="delegatedPermissions">d e l e g a t e d  p e r m i s s i o n s</param>
        public MicrosoftTokenRequestor(HttpClient httpClient, string redirectUri, string[] delegatedPermissions)
            : base(httpClient)
        {
            // Both values are stored as given without checks, and are only read when a request is
            // built.
            this.redirectUri = redirectUri;
            this.delegatedPermissions = delegatedPermissions;
        }

        /// <summary>
        /// g e t  d e f a u l t  d i c t i o n a r y
        /// </summary>
        /// <returns>r e s u l t</returns>
        private Dictionary<string, string> GetDefaultDictionary()
        {
            // A new dictionary is built on each call, so the Add calls in one request never meet
            // keys from an earlier one. Dictionary.Add still throws on a duplicate key, so every
            // key added after this must differ from this one.
            return new Dictionary<string, string>
            {
                { App.Resources.StringTable.GetString0(), redirectUri },
            };
        }

        /// <summary>
        /// g e n e r a t e  r e q u e s t  f o r  a q u i r e
        /// </summary>
        /// <param name="codeAndState">c o d e  a n d  s t a t e</param>
        /// <returns>r e s u l t</returns>
        protected override HttpRequestMessage GenerateRequestForAquire(string[] codeAndState)
        {
            var requestDataDict = this.GetDefaultDictionary();
            // Reads codeAndState[0] and codeAndState[1], so the array must hold at least two
            // elements or an IndexOutOfRangeException is thrown.
            requestDataDict.Add(App.Resources.StringTable.GetString1(), codeAndState[0]);
            requestDataDict.Add(App.Resources.StringTable.GetString2(), codeAndState[1]);
            requestDataDict.Add(App.Resources.StringTable.GetString3(), App.Resources.StringTable.GetString4());
            // Scopes are joined with single spaces, so { "a", "b" } becomes "a b". An empty array
            // gives an empty value, and a null array makes string.Join throw.
            requestDataDict.Add(App.Resources.StringTable.GetString5(), string.Join(' ', delegatedPermissions));
            return this.CreateRequestMessage(App.Resources.StringTable.GetString6(), requestDataDict);
        }

        /// <summary>
        /// g e n e r a t e  r e q u e s t  f o r  r e f r e s h
        /// </summary>
        /// <param name="tokenData">t o k e n  d a t a</param>
        /// <returns>r e s u l t</returns>
        protected override HttpRequestMessage GenerateRequestForRefresh(string[] tokenData)
        {
            var requestDataDict = this.GetDefaultDictionary();
            // Only tokenData[0] is read, so the array needs at least one element. Any further
            // elements are ignored.
            requestDataDict.Add(App.Resources.StringTable.GetString7(), tokenData[0]);
            // This uses the same key as the aquire request, but a different value, which selects
            // the refresh form of the request.
            requestDataDict.Add(App.Resources.StringTable.GetString3(), App.Resources.StringTable.GetString7());
            return this.CreateRequestMessage(App.Resources.StringTable.GetString6(), requestDataDict);
        }

        /// <summary>
        /// u p d a t e  r e f r e s h e d  a c c e s s  t o k e n
        /// </summary>
        /// <param name="originalAccessTokenEntity">o r i g i n a l  a c c e s s  t o k e n  e n t i t y</param>
        /// <param name="refreshedAccessTokenEntity">r e f r e s h e d  a c c e s s  t o k e n  e n t i t y</param>
        /// <returns>r e s u l t</returns>
        protected override AccessTokenEntity UpdateRefreshedAccessToken(AccessTokenEntity originalAccessTokenEntity, AccessTokenEntity refreshedAccessTokenEntity)
        {
            // The refreshed entity is returned unchanged and nothing from the original entity is
            // carried over, so any field the refresh response lacks is not kept.
            return refreshedAccessTokenEntity;
        }

        /// <summary>
        /// g e t  p r o v i d e r
        /// </summary>
        /// <returns>r e s u l t</returns>
        public override string GetProvider()
        {
            return App.Resources.StringTable.GetString8();
        }

        /// <summary>
        /// g e t  u s e r i n f o  u r i
        /// </summary>
        /// <returns>r e s u l t</returns>
        public override string GetUserinfoUri()
        {
            return App.Resources.StringTable.GetString9();
        }
    }
}
