/*
 * Acquires an access token through a browser login flow. A POST to the tenant URL plus a fixed
 * path returns a login URL and a poll endpoint with its token. The login URL is opened in a
 * browser, and the poll endpoint is then POSTed every five seconds until it returns credentials or
 * PollTimeout runs out. The credentials become an AccessTokenEntity. The refresh, user-info and
 * request-building overrides throw NotSupportedException, so only AcquireAccessTokenAsync works,
 * and it ignores its code and codeVerifier arguments.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Utils;
using Resources;
using System.Net;
using System.Text.Json;

namespace App.Caching
{
    public class DriveAccessTokenRequestor : AccessTokenRequestor
    {
        private IDriveTenantUrlProvider _tenantUrlProvider;
        private IBrowserOpener _browserOpener;

        public DriveAccessTokenRequestor(HttpClient client, IDriveTenantUrlProvider fileApiUrlProvider, IBrowserOpener browserOpener) : base(client)
        {
            _tenantUrlProvider = fileApiUrlProvider;
            _browserOpener = browserOpener;
        }

        /// <summary>
        /// Limits the total delay the poll loop may spend. With the 5000 ms interval, the default
        /// 30 s allows six polls, since the counter values 0, 5000, …, 25000 all pass the loop
        /// check.
        /// </summary>
        protected virtual System.TimeSpan PollTimeout
        {
            get { return System.TimeSpan.FromSeconds(30); }
        }


        public override async Task<AccessTokenEntity> AcquireAccessTokenAsync(string code, string codeVerifier)
        {
            // TrimEnd('/') removes any trailing slash from the tenant URL before the fixed path is
            // appended.
            var message = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri((await _tenantUrlProvider.GetTenantUrl()).TrimEnd('/') + StringTable.GetString36()),
            };
            // The header value ends with the local machine's host name.
            message.Headers.Add(StringTable.GetStringAlt37(), StringTable.GetString38() + Dns.GetHostName());

            var response = _client.Send(message);
            if (response.IsSuccessStatusCode)
            {
                var responseStr = await response.Content.ReadAsStringAsync();
                var respond = JsonSerializer.Deserialize<LoginFlowResponse>(responseStr);
                // The browser is opened before polling starts, so the user completes the login
                // while the loop below waits.
                _browserOpener!.OpenBrowserOnUrl(respond!.Login, null);

                return await PollLoginAsync(respond!);
            }
            else
            {
                // Any non-success status ends the flow at once, without polling.
                throw new Exception(StringTable.GetStringAlt39());
            }
        }

        private async Task<AccessTokenEntity> PollLoginAsync(LoginFlowResponse loginDto)
        {
            // Also added to progressWaitTime each round, so only the delays count toward
            // PollTimeout, not the time the requests take.
            int pollingInteval = 5000;
            int progressWaitTime = 0;

            while (progressWaitTime < PollTimeout.TotalMilliseconds)
            {
                // The delay comes before each request, so the first poll is sent five seconds
                // after the browser opens.
                await Task.Delay(pollingInteval);
                Console.WriteLine(StringTable.GetString40() + loginDto.Poll.Endpoint);
                var message = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(loginDto.Poll.Endpoint),
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        {StringTable.GetStringAlt41(), loginDto.Poll.Token}
                    })
                };
                // Exceptions from sending or parsing are written to the console and polling goes
                // on; they never end the loop early.
                try
                {
                    var response = _client.Send(message);
                    // A non-success status is not an error here; the loop simply waits and polls
                    // again.
                    if (response.IsSuccessStatusCode) {
                        var responseStr = await response.Content.ReadAsStringAsync();
                        var respond = JsonSerializer.Deserialize<LoginCredentials>(responseStr);

                        // AccessToken joins server, login name and app password with
                        // PathSeparator. AccountId is the same string without the password.
                        var accessTokenEntity = new AccessTokenEntity
                        {
                            AccessToken = respond.Server + PageCacheExtensions.PathSeparator + respond.LoginName + PageCacheExtensions.PathSeparator + respond.AppPassword,
                            Provider = GetProvider(),
                            AccountId = respond.Server + PageCacheExtensions.PathSeparator + respond.LoginName
                        };

                        return accessTokenEntity;
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine(StringTable.GetString42() + e.ToString());
                }
                catch (Exception e)
                {
                    Console.WriteLine(StringTable.GetStringAlt43() + e.ToString());
                }

                progressWaitTime += pollingInteval;
            }

            // Reached only when no poll succeeded within PollTimeout.
            throw new Exception(StringTable.GetString44() + GetProvider() + StringTable.GetStringAlt45());
        }

        public override string GetProvider()
        {
            return StringTable.GetString04();
        }

        public override string GetUserinfoUri()
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForAquire(params string[] code)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForRefresh(params string[] refreshToken)
        {
            throw new NotSupportedException();
        }

        protected override AccessTokenEntity UpdateRefreshedAccessToken(AccessTokenEntity original, AccessTokenEntity accessTokenEntity)
        {
            throw new NotSupportedException();
        }
    }
}
