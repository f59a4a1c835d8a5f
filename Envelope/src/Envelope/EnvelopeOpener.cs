using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Crypto;
using Attestation;
using Org.BouncyCastle.Crypto;

namespace Envelope;

public static class EnvelopeOpener
{
    /// <summary>
    /// Opens without a pinned signer key, so only the certificate chain check at the given time can
    /// promote the result.
    /// </summary>
    public static AttestedStream Open(
        Stream input, KeyConfiguration log,
        AttestationOptions opts,
        X509Certificate2Collection certCollection,
        DateTimeOffset now)
    {
        return OpenWithKey(input, log, opts, certCollection, null, now);
    }

    public static AttestedStream OpenWithKey(
        Stream input, KeyConfiguration log,
        AttestationOptions opts,
        X509Certificate2Collection certCollection,
        AsymmetricKeyParameter signerKey,
        DateTimeOffset now)
    {
        // The reader consumes the input while looking for key entries, so the bytes are recorded
        // here and handed back to the caller afterwards.
        ReplayStream passthrough = new ReplayStream(input);
        Crypto.Attestation kt;
        try
        {
            using (ArchiveReader decryptor = ArchiveReader.Create(passthrough, log, opts))
            {
                kt = decryptor.GetResult();
            }
        }
        catch (Exception)
        {
            // Any failure while reading or unwrapping is folded into a result code rather than
            // thrown, so the caller still gets the replayable stream.
            kt = Crypto.Attestation.UnverifiedToken;
        }
        // Replay every byte the reader consumed so the caller sees the
        // same input from the start.
        passthrough.StartReplay();
        // Only a result in the Verified state is checked further; either a matching signer key or
        // a valid chain at the given time moves it to Trusted.
        if (kt.GetStatus() == AttestationStatus.Verified) {
            if (CertificateChainValidator.ValidateWithPublicKey(kt.GetCertificate(), signerKey)
                || CertificateChainValidator.ValidateChainAtTime(kt.GetCertificate(), certCollection, now))
            {
                // The status is changed on the result returned by Clone(), not on kt itself, and that
                // one replaces kt.
                Crypto.Attestation cs = kt.Clone();
                cs.SetStatus(AttestationStatus.Trusted);
                kt = cs;
            }
        }
        return new AttestedStream(passthrough, kt);
    }
}
