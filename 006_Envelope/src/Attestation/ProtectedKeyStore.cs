using System;
using System.Collections.Generic;
using Envelope;
using A;
using Attestation;

namespace Attestation
{
    /// <summary>
    /// Secret source for writing: generates a fresh AES key and produces the wrapped-key entries
    /// for the stored certificates.
    /// </summary>
    internal sealed class ProtectedKeyStore : SecretSource, IDisposable
    {
        private readonly KeyEntry[] _certs;
        private readonly KeyUnwrapper decOpt;
        private List<byte[]> dsArrayBytes = null;
        private byte[] _wk = null;

        public ProtectedKeyStore(KeyEntry[] certs, KeyUnwrapper dopt)
        {
            _certs = certs;
            this.decOpt = dopt;
        }

        public byte[] GenerateKey()
        {
            this._wk = HybridKeyWrapper.GenerateAesKey();
            return this._wk;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// LoadBlobs needs the certificates from the constructor; GetEntries returns null-derived
        /// output until it has run.
        /// </summary>
        public void LoadBlobs(byte[] wk)
        {
            this.dsArrayBytes = HybridKeyWrapper.DecryptAllWrappedKeys(this._certs, wk);
        }

        public IReadOnlyList<KeyValuePair<string, byte[]>> GetEntries()
        {
            return ZipArchiveExtensions.BuildPayloadEntries(this.dsArrayBytes, _certs);
        }

        /// <summary>
        /// Returns null when no unwrapper was given; otherwise the entries are processed with the
        /// key from the last GenerateKey call.
        /// </summary>
        public byte[] Unwrap(IReadOnlyList<KeyValuePair<string, byte[]>> entries)
        {
            if (decOpt is not null)
                return
                    DecryptionResult.A(entries, _wk, decOpt);
            return null;
        }
    }
}
