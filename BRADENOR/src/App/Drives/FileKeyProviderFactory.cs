/*
 * Supplies FileKeyProvider instances as the session used when decrypting files, built from the
 * user data, requestor, message bus and authenticator injected here. Each GetSession call creates
 * a new provider, and the providers share only these services.
 */
using App.Configuration;
using App.Providers;
using SELSAVIA.Requestor.Requestor;

namespace App.Drives
{
    public class FileKeyProviderFactory : ISessionProvider
    {
        private readonly IUserDataService _userDataService;
        private readonly IHttpRequestor _requestor;
        private readonly IMessageBus _messenger;
        private readonly IRequestAuthenticator _authenticator;

        public FileKeyProviderFactory(IUserDataService userDataService, IHttpRequestor requestor, IMessageBus messenger, IRequestAuthenticator authenticator)
        {
            _userDataService = userDataService;
            _requestor = requestor;
            _messenger = messenger;
            _authenticator = authenticator;
        }

        public SessionKey GetSession()
        {
            return new FileKeyProvider(_userDataService, _requestor, _messenger, _authenticator);
        }
    }
}
