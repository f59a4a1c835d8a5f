/*
 * Adds certificate authentication headers to outgoing HTTP requests, using the current user's
 * profile and a session RSA key pair. Authenticate does nothing unless CanAuthenticate passes.
 * When it passes, one header carries the profile certificate as Base64 of its UTF-8 text, and
 * another carries a token built from the key pair, the email and the certificate's organizational
 * unit.
 */
using App.Localization2;
using App.Providers;
using SELSAVIA.Requestor.Requestor;
using System;
using System.Net.Http;
using System.Text;

namespace App.Configuration
{
    public class CertificateAuthenticator : IRequestAuthenticator
    {
        private IUserDataService _userSession;
        private EncryptionKey _sessionKey;

        public CertificateAuthenticator(IUserDataService session, EncryptionKey sessionKey)
        {
            _userSession = session;
            _sessionKey = sessionKey;
        }


        public void Authenticate(HttpRequestMessage http)
        {
            var profile = _userSession?.GetProfile();

            var certContent = profile?.Certificat;

            // Returning here lets the request go out without headers, so callers that need
            // authentication check CanAuthenticate first.
            if (!CanAuthenticate())
            {
                return;
            }

            var organizationalUnit = CertificateHelper.GetSubjectOrganizationalUnit(certContent?.Trim());

            string headerEmail = BackupKeyEncryptor.CreateTokenFromKeyPair(_sessionKey.ToRsaKeyPair(), profile?.Email, organizationalUnit ?? StringTable.aI());

            http.Headers.Add(StringTable.FS(), Convert.ToBase64String(Encoding.UTF8.GetBytes(certContent)));
            http.Headers.Add(StringTable.Fs(), StringTable.FT() + headerEmail);
        }

        public bool CanAuthenticate()
        {
            var profile = _userSession?.GetProfile();

            var encryptionKeys = _sessionKey?.ToRsaKeyPair();

            // Any null along the chain yields false rather than an exception.
            return encryptionKeys?.Public != null &&
                 !string.IsNullOrWhiteSpace(profile?.Certificat) &&
                CertificateHelper.IsCertificateValidFor(profile.Certificat, encryptionKeys.Public, profile.Email);
        }

    }
}
