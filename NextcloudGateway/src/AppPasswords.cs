/*
 * Issues, checks and revokes application passwords, storing only the SHA-256 hex hash of each in
 * the grant store. Issue and Revoke each load the whole grant list, change it and save it back
 * under one lock, so two writers cannot overwrite each other's changes. Authenticate reads the
 * store without taking the lock.
 */
using System.Security.Cryptography;

namespace SELSAVIA.NextcloudGateway
{
    internal sealed class AppPasswords
    {
        private const int SecretLength = 32;
        private readonly IGatewayGrantStore _store;
        private readonly object _gate = new();

        public AppPasswords(IGatewayGrantStore store)
        {
            _store = store;
        }

        public string Issue(GatewayAccount account, string clientName)
        {
            // The 32 random bytes become a 44-character Base64 string. Only its hash is saved, so
            // this return is the one time the plain password is available.
            string password = Convert.ToBase64String(
                RandomNumberGenerator.GetBytes(SecretLength));
            lock (_gate)
            {
                List<GatewayGrant> grants = [.. _store.Load()];
                grants.Add(new GatewayGrant(
                    account.Id,
                    account.LoginName,
                    GatewayTools.HashOf(password),
                    clientName,
                    DateTimeOffset.UtcNow));
                _store.Save(grants);
            }
            return password;
        }

        public GatewayAccount? Authenticate(string loginName, string password)
        {
            // Hashing the attempt gives the same hex form that was stored. Both decode to 32
            // bytes, so FixedTimeEquals always compares arrays of equal length.
            byte[] attempted = Convert.FromHexString(GatewayTools.HashOf(password));
            foreach (GatewayGrant grant in _store.Load())
            {
                if (grant.LoginName != loginName)
                    continue;
                byte[] stored = Convert.FromHexString(grant.PasswordHash);
                if (CryptographicOperations.FixedTimeEquals(attempted, stored))
                    return new GatewayAccount(grant.AccountId, grant.LoginName);
            }
            return null;
        }

        public void Revoke(string accountId)
        {
            lock (_gate)
            {
                List<GatewayGrant> grants = [.. _store.Load()];
                int before = grants.Count;
                // Walking from the end keeps the indices still to be visited valid as RemoveAt
                // shifts later grants down.
                for (int i = grants.Count - 1; i >= 0; i--)
                {
                    if (grants[i].AccountId == accountId)
                        grants.RemoveAt(i);
                }
                // When no grant matched, the store is left untouched.
                if (grants.Count != before)
                    _store.Save(grants);
            }
        }
    }
}
