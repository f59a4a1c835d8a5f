/*
 * Fetches a file's AES key from the server for the signed-in user and serves as the SessionKey
 * that decrypting readers consult. An entry is looked up only when its code matches the profile
 * email and it carries a label, which is sent as the file identifier. Missing or rejected
 * authentication publishes a certification-required event and throws ConfigurationException. Other
 * failures return null.
 */
using App.Providers;
using SELSAVIA.Requestor.Requestor;
using Core;
using System;
using System.Net;
using System.Threading.Tasks;

namespace App.Configuration
{
    public class FileKeyProvider : SessionKey
    {
        private readonly IUserDataService _userDataService;
        private readonly IHttpRequestor _requestor;
        private readonly IMessageBus _messenger;
        private readonly IRequestAuthenticator _authenticator;

        public FileKeyProvider(IUserDataService userDataService, IHttpRequestor requestor, IMessageBus messenger, IRequestAuthenticator authenticator)
        {
            _userDataService = userDataService;
            _requestor = requestor;
            _messenger = messenger;
            _authenticator = authenticator;
        }

        public byte[] ReadFileKey(RemoteAesEntry entry)
        {
            string ownerEmail = _userDataService?.GetProfile()?.Email;

            // The comparison ignores case, so an entry whose code is the profile email in
            // different letter case still matches.
            if (entry == null || string.IsNullOrEmpty(entry.GetCode()) || string.IsNullOrEmpty(ownerEmail) || !entry.GetCode().Equals(ownerEmail, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (string.IsNullOrEmpty(entry.GetLabel()))
            {
                return null;
            }

            if (!_authenticator.CanAuthenticate())
            {
                _messenger.A(new AccountCertificationRequiredEvent(LocalizedStrings.e()));
                throw new ConfigurationException();
            }

            // The request runs on a pool thread and is blocked on, so this synchronous member
            // waits for the HTTP round trip. GetResult rethrows task exceptions, including
            // ConfigurationException, unwrapped.
            return Task.Run<byte[]>(async () =>
            {
                var response = await _requestor.GetFileKey(_authenticator, entry.GetLabel());

                if (response.StatusCode == HttpStatusCode.Unauthorized ||
                    response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _messenger.A(new AccountCertificationRequiredEvent(LocalizedStrings.e()));
                    throw new ConfigurationException();
                }

                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                string value = await response.Content.ReadStringValueAsync();

                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }

                // The body must be Base64 text. A malformed string makes FromBase64String throw
                // FormatException.
                return Convert.FromBase64String(value);
            }).GetAwaiter().GetResult();
        }

        byte[] SessionKey.Serialize(RemoteAesEntry entry) => ReadFileKey(entry);
    }
}
