using System;
using System.Collections.Generic;
using Envelope;
using Crypto;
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
        private readonly CertificateBundle decOpt;
        private List<byte[]> dsArrayBytes = null;
        private byte[] _wk = null;

        public ProtectedKeyStore(KeyEntry[] certs, CertificateBundle dopt)
        {
            _certs = certs;
            this.decOpt = dopt;
        }

        public byte[] CreateKey()
        {
            this._wk = HybridKeyWrapper.GenerateAesKey();
            return this._wk;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// SetKey needs the certificates from the constructor; GetHeaderEntries returns null-derived
        /// output until it has run.
        /// </summary>
        public void SetKey(byte[] wk)
        {
            this.dsArrayBytes = HybridKeyWrapper.WrapKeyForAll(this._certs, wk);
        }

        public IReadOnlyList<KeyValuePair<string, byte[]>> GetHeaderEntries()
        {
            return ZipArchiveExtensions.BuildPayloadEntries(this.dsArrayBytes, _certs);
        }

        /// <summary>
        /// Returns null when no unwrapper was given; otherwise the entries are processed with the
        /// key from the last CreateKey call.
        /// </summary>
        public byte[] WrapPayloadKey(IReadOnlyList<KeyValuePair<string, byte[]>> entries)
        {
            if (decOpt is not null)
                return
                    Crypto.Attestation.SerializeSigned(entries, _wk, decOpt);
            return null;
        }
    }
}
