/*
 * Builds a PEM certificate signing request from the configured key pair and the user profile's
 * email, sends it through the HTTP requestor, and on a 409 Conflict reads a request id from the
 * JSON body and resends with that id, up to MaxRetries times with growing delays.
 * VerifyAccountAsync turns the final response into a bool, logging failures and swallowing
 * exceptions. RegisterAsync then posts one message to the bus on the Avalonia UI thread, either
 * CertificateRequestSent or a localized notice. CheckRegistrationAsync returns the same bool
 * without publishing anything.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Resources;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SELSAVIA.Requestor.Requestor;
using App.Configuration;
using App.Localization2;
using Core;
using App.Providers;

namespace App.Drives
{
    public class CsrSubmitter : CsrService
    {
        /// <summary>
        /// Counts retries after the first send, so at most three requests go out in total.
        /// </summary>
        private const int MaxRetries = 2;

        private readonly IAppSettings appSettings;
        private readonly CertificateOptions certificateOptions;
        private readonly IUserDataService userDataService;
        private readonly IHttpRequestor httpRequestor;
        private readonly IMessageBus messageBus;
        private readonly ResourceManager resourceManager;
        private readonly ILogger<CsrSubmitter> logger;

        public CsrSubmitter(
            IAppSettings appSettings,
            CertificateOptions certificateOptions,
            IUserDataService userDataService,
            IHttpRequestor httpRequestor,
            IMessageBus messageBus,
            ILogger<CsrSubmitter> logger)
        {
            this.userDataService = userDataService;
            this.httpRequestor = httpRequestor;
            this.messageBus = messageBus;
            this.logger = logger;
            // Used only to look up the failure notice text in RegisterAsync.
            this.resourceManager = new ResourceManager(StringTable.aZ(), typeof(CsrSubmitter).Assembly);
            this.appSettings = appSettings;
            this.certificateOptions = certificateOptions;
        }

        public async Task RegisterAsync(Guid? requestId = null)
        {
            bool succeeded = await VerifyAccountAsync(requestId);
            // Post queues the work and returns at once, so RegisterAsync can complete before the
            // message is published; MessageBus.Publish calls handlers synchronously, so queuing
            // here makes them run on the UI thread.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                if (succeeded)
                    this.messageBus.Publish(new CertificateRequestSent());
                else
                    this.messageBus.Publish(new LocalizedNotice(this.resourceManager.GetString(StringTable.cX())));
            });
        }

        public Task<bool> CheckRegistrationAsync(Guid? requestId) => this.VerifyAccountAsync(requestId);

        private async Task<bool> VerifyAccountAsync(Guid? requestId)
        {
            // Any exception, from the profile lookup, CSR generation or the request, is logged as
            // a warning and reported as false. The final response is disposed by the using
            // declaration.
            try
            {
                BRADENOR.Models.UserProfile profile = this.userDataService.GetProfile();
                using HttpResponseMessage response = await this.SendWithRetryAsync(profile.Email, requestId);
                if (!response.IsSuccessStatusCode)
                {
                    this.logger.LogError(StringTable.Lj() + response.StatusCode);
                }
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, StringTable.LK());
                return false;
            }
        }

        private async Task<HttpResponseMessage> SendWithRetryAsync(
            string username,
            Guid? requestId,
            int retriesRemaining = MaxRetries)
        {
            // A fresh CSR is generated on every attempt; on a retry the request id is the one
            // taken from the conflict body, and a null id becomes an empty string.
            string csrPem = CertificateHelper.GenerateCsrPem(KeyPairExtensions.ToRsaKeyPair(this.certificateOptions), username, requestId?.ToString() ?? string.Empty);
            HttpResponseMessage response = await this.httpRequestor.SendCSR(csrPem, requestId);

            // Only 409 leads to a retry; any other status, success or failure, goes straight back
            // to the caller.
            if (response.StatusCode != System.Net.HttpStatusCode.Conflict)
                return response;

            Guid? existingRequestId = await this.ExtractRequestIdAsync(response);
            // A conflict whose body yields no id is returned unchanged, which VerifyAccountAsync
            // reports as false.
            if (!existingRequestId.HasValue)
            {
                this.logger.LogWarning(StringTable.LH());
                return response;
            }

            if (retriesRemaining <= 0)
            {
                this.logger.LogWarning(StringTable.Lh() + existingRequestId);
                return response;
            }

            // With MaxRetries 2, the first retry has retriesRemaining 2, so attempt 1 and a 500 ms
            // wait; the second has 1, so attempt 2 and 1000 ms; a third conflict reaches 0 and is
            // returned.
            int attempt = MaxRetries - retriesRemaining + 1;
            TimeSpan delay = TimeSpan.FromMilliseconds(500 * attempt);
            this.logger.LogInformation(StringTable.LI() + existingRequestId + StringTable.Li() + delay.TotalMilliseconds + StringTable.LJ());

            // Only the response of the last attempt goes back to the caller, so each conflict
            // response is disposed here before the next send.
            response.Dispose();
            await Task.Delay(delay);
            return await this.SendWithRetryAsync(username, existingRequestId, retriesRemaining - 1);
        }

        /// <summary>
        /// Yields null when there is no content, when the body is not valid JSON, or when reading
        /// fails; each failure is logged as a warning.
        /// </summary>
        private async Task<Guid?> ExtractRequestIdAsync(HttpResponseMessage response)
        {
            try
            {
                if (response.Content == null)
                    return null;

                var stream = await response.Content.ReadAsStreamAsync();
                using var doc = await JsonDocument.ParseAsync(stream);
                return FindRequestId(doc.RootElement);
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, StringTable.Lg());
                return null;
            }
        }

        /// <summary>
        /// Only top-level properties of a JSON object are checked. Names are tried in array order
        /// with case-sensitive matching, and the first string value that parses as a Guid wins;
        /// non-string values and nested objects are ignored.
        /// </summary>
        private static Guid? FindRequestId(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
                return null;

            string[] propertyNames = new[] { StringTable.Kg(), StringTable.KH(), StringTable.Kh(), StringTable.KI() };
            foreach (string propertyName in propertyNames)
            {
                if (root.TryGetProperty(propertyName, out JsonElement value) &&
                    value.ValueKind == JsonValueKind.String &&
                    Guid.TryParse(value.GetString(), out Guid parsedId))
                {
                    return parsedId;
                }
            }

            return null;
        }
    }
}
