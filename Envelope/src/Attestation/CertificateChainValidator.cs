/*
 * Decides whether a certificate may serve as a signing identity. The leaf must first pass a
 * key-usage and CA check. A chain is then built only to caller-supplied roots at a caller-given
 * time, with revocation checks and certificate downloads turned off. Both public chain methods
 * share one core and differ in whether intermediates are given and whether a chain that stops at a
 * trusted certificate still counts.
 */
using System;
using System.Formats.Asn1;
using System.Security.Cryptography.X509Certificates;
using bc;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Attestation;

/// <summary>
/// X.509 helpers: chain validation against custom roots, key matching and subject lookup.
/// </summary>
public static class CertificateChainValidator
{
    private const string EmailAddressOid = "1.2.840.113549.1.9.1"; // PKCS#9 emailAddress

    /// <summary>The key usage must allow digital signatures but not certificate signing,
    /// and the certificate must not be a CA.</summary>
    private static bool HasSigningKeyUsage(X509Certificate2 certificate)
    {
        // Stays false unless a key-usage extension is found, so a certificate without one fails.
        bool keyUsageOk = false;
        foreach (System.Security.Cryptography.X509Certificates.X509Extension ext in certificate.Extensions)
        {
            if (ext is System.Security.Cryptography.X509Certificates.X509KeyUsageExtension ku)
                keyUsageOk = ku.KeyUsages.HasFlag(System.Security.Cryptography.X509Certificates.X509KeyUsageFlags.DigitalSignature) &&
                             !ku.KeyUsages.HasFlag(System.Security.Cryptography.X509Certificates.X509KeyUsageFlags.KeyCertSign);
            // A CA basic constraint returns false at once, whatever the key usage says.
            if (ext is System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension bc &&
                bc.CertificateAuthority)
                return false;
        }
        return keyUsageOk;
    }

    public static bool ValidateChain(X509Certificate2 certificate, X509Certificate2Collection intermediates, X509Certificate2Collection trustedRoots, DateTimeOffset verificationTime)
        => ValidateChainCore(certificate, intermediates, trustedRoots, verificationTime, false);

    public static bool ValidateChainAtTime(X509Certificate2 certificate, X509Certificate2Collection trustedRoots, DateTimeOffset verificationTime)
        => ValidateChainCore(certificate, null, trustedRoots, verificationTime, true);

    public static bool ValidateWithPublicKey(X509Certificate2 certificate, Org.BouncyCastle.Crypto.AsymmetricKeyParameter publicKey)
        => HybridKeyWrapper.CertificateMatchesKey(DotNetUtilities.FromX509Certificate(certificate), publicKey);

    private static bool ValidateChainCore(X509Certificate2 certificate, X509Certificate2Collection intermediates, X509Certificate2Collection trustedRoots, DateTimeOffset verificationTime, bool allowPartialChain) {
        // Missing or empty roots fail before any chain is built.
        if (trustedRoots == null || trustedRoots.Count <= 0 || !HasSigningKeyUsage(certificate))
            return false;

        using X509Chain chain = new();
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.AddRange(trustedRoots);

        if (intermediates != null)
            chain.ChainPolicy.ExtraStore.AddRange(intermediates);

        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        chain.ChainPolicy.DisableCertificateDownloads = true;
        // Validity is judged at this instant, so a certificate that expired yesterday still passes
        // for a verification time last week.
        chain.ChainPolicy.VerificationTime = verificationTime.UtcDateTime;
        chain.ChainPolicy.VerificationTimeIgnored = false;

        // A partial chain is accepted only when allowed and when it ends at one of the trusted roots.
        if (chain.Build(certificate))
            return true;
        // Beyond ending at a trusted root, PartialChain must be the only status flag, so expiry or
        // any other problem still fails.
        return allowPartialChain
            && trustedRoots.Contains(chain.ChainElements[^1].Certificate)
            && chain.ChainStatus.Length == 1
            && chain.ChainStatus[0].Status == X509ChainStatusFlags.PartialChain;
    }

    public static string GetSubjectCommonName(X509Certificate2 certificate)
    {
        string found = null;
        foreach (var rdn in certificate.SubjectName.EnumerateRelativeDistinguishedNames(reversed: false))
        {
            if (rdn.HasMultipleElements)
                continue;
            if (rdn.GetSingleElementType().Value != Messages.ar())
                continue;
            // A second single-valued match returns null rather than picking one of two names;
            // multi-valued RDNs never count.
            if (found != null)
                return null;

            found = rdn.GetSingleElementValue();
        }

        // No match, or an empty or whitespace value, also yields null.
        if (string.IsNullOrWhiteSpace(found))
            return null;
        return found;
    }
}
