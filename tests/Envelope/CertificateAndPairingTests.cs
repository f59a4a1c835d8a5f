using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Attestation;
using Crypto;
using LanroRen.Core.Interco;
using Xunit;

namespace Tests.Envelope;

/// <summary>CSR building, signer certificate checks and the pairing pieces that run without texts, and where the rest stops.</summary>
public class CertificateAndPairingTests
{
    /// <summary>
    /// One instant shared by every certificate and check, so notBefore (Now minus one day) and each
    /// validation time agree within a run.
    /// </summary>
    private static readonly DateTimeOffset Now = DateTimeOffset.UtcNow;

    /// <summary>
    /// Self-signed when issuer is null, otherwise signed by issuer with a random 8-byte serial. The
    /// private key is reattached so the result can issue the next level down.
    /// </summary>
    private static X509Certificate2 Issue(string name, X509Certificate2 issuer, bool ca, X509KeyUsageFlags usage, DateTimeOffset notAfter)
    {
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Marked critical; with no path length constraint the 0 is ignored.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(ca, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(usage, true));
        if (issuer == null)
            return request.CreateSelfSigned(Now.AddDays(-1), notAfter);
        using X509Certificate2 cert = request.Create(issuer, Now.AddDays(-1), notAfter, RandomNumberGenerator.GetBytes(8));
        return cert.CopyWithPrivateKey(key);
    }

    [Fact]
    public void Account_certificate_request_is_a_signed_pkcs10_request_for_the_user()
    {
        // as CsrSubmitter asks for it: no country, organisation or locality
        string pem = global::App.Configuration.CertificateHelper.GenerateCsrPem(TestKeys.Mine, "me@example.org", "req-1");

        CertificateRequest request = CertificateRequest.LoadSigningRequestPem(pem, HashAlgorithmName.SHA256);
        Assert.Contains("CN=me@example.org", request.SubjectName.Name);
        Assert.Contains("OU=req-1", request.SubjectName.Name);
        // ToByteArrayUnsigned drops the sign byte, so it matches the unsigned big-endian Modulus
        // of RSAParameters. This proves the request carries Mine's public key.
        Assert.Equal(((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)TestKeys.Mine.Public).Modulus.ToByteArrayUnsigned(),
            request.PublicKey.GetRSAPublicKey()!.ExportParameters(false).Modulus);
    }

    [Fact]
    public void Signer_chain_checks_roots_usage_time_and_partial_chains()
    {
        using X509Certificate2 root = Issue("Root", null, true, X509KeyUsageFlags.KeyCertSign, Now.AddYears(1));
        using X509Certificate2 intermediate = Issue("Intermediate", root, true, X509KeyUsageFlags.KeyCertSign, Now.AddYears(1));
        using X509Certificate2 signer = Issue("me@example.org", intermediate, false, X509KeyUsageFlags.DigitalSignature, Now.AddDays(30));
        var roots = new X509Certificate2Collection(root);
        var intermediates = new X509Certificate2Collection(intermediate);

        Assert.True(CertificateChainValidator.ValidateChain(signer, intermediates, roots, Now));
        // Without the intermediate no path from the signer to the root can be built.
        Assert.False(CertificateChainValidator.ValidateChain(signer, null, roots, Now));
        Assert.False(CertificateChainValidator.ValidateChain(signer, intermediates, new X509Certificate2Collection(), Now));
        // 60 days lies past the signer's 30-day notAfter.
        Assert.False(CertificateChainValidator.ValidateChain(signer, intermediates, roots, Now.AddDays(60)));
        Assert.False(CertificateChainValidator.ValidateChain(intermediate, null, roots, Now)); // a CA cannot sign
        // trusting the intermediate alone is accepted only where partial chains are allowed
        Assert.True(CertificateChainValidator.ValidateChainAtTime(signer, intermediates, Now));
        // The same intermediate given as the only root is refused here, though ValidateChainAtTime
        // above accepts it.
        Assert.False(CertificateChainValidator.ValidateChain(signer, null, intermediates, Now));
    }

    [Fact]
    public void Key_pairs_certificate_bundles_and_pairing_tokens_stop_at_the_hidden_texts()
    {
        // HybridKeyWrapper's type initializer and the token checks' failure texts read bc.Messages,
        // whose texts are not in this code base.
        var stop = Assert.Throws<TypeInitializationException>(() => new global::Envelope.RsaKeyPairSet().ImportKeyPair(TestKeys.Pem(TestKeys.Mine.Private, "pw"), "pw"));
        Assert.IsType<NullReferenceException>(stop.InnerException);
        Assert.Throws<TypeInitializationException>(() => CertificateBundle.Create(TestKeys.Mine, " ", null, Now));
        Assert.Throws<NullReferenceException>(() => PairingProtocol2.VerifyPairingToken("", new PairingJwtExpectation("aud", "me@example.org", "pid", "fp"), new X509Certificate2Collection(), Now));
    }

    [Fact]
    public void Pairing_session_ids_and_session_keys()
    {
        var protocol = new PairingProtocol();
        string id = protocol.NewSessionId();
        Assert.Equal(22, id.Length);
        Assert.NotEqual(id, protocol.NewSessionId());

        using RSA rsa = RSA.Create(2048);
        byte[] spki = rsa.ExportSubjectPublicKeyInfo();
        // The KEM part must be exactly KemLength bytes. Every malformed input below gives null
        // rather than an exception.
        byte[] kem = new byte[SessionPublicKey.KemLength];
        Assert.NotNull(SessionKeyCrypto.CreatePublicKey(spki, kem));
        Assert.Null(SessionKeyCrypto.CreatePublicKey(spki, new byte[SessionPublicKey.KemLength - 1]));
        Assert.Null(SessionKeyCrypto.CreatePublicKey([.. spki, 0], kem)); // trailing bytes
        Assert.Null(SessionKeyCrypto.CreatePublicKey(spki[..^1], kem));
        Assert.Null(SessionKeyCrypto.CreatePublicKey(new byte[1025], kem));
    }

    [Fact]
    public void Every_pairing_message_type_has_its_own_wire_name()
    {
        PairingMessageType[] types = Enum.GetValues<PairingMessageType>();
        // Each wire name maps back to its own type. The distinct count then catches two types
        // sharing one name.
        Assert.All(types, t => Assert.Equal(t, PairingMessages.TypeOf(PairingMessages.WireName(t))));
        Assert.Equal(types.Length, types.Select(PairingMessages.WireName).Distinct().Count());
        // KeyStatus values have wire names too, and granted and denied must never be confused.
        Assert.NotEqual(PairingMessages.WireName(KeyStatus.Granted), PairingMessages.WireName(KeyStatus.Denied));
    }

    [Fact]
    public void Identity_comparison_ignores_case_and_spaces_but_never_matches_empty()
    {
        Assert.True(TextNormalizer.AreEquivalent(" Me@Example.org ", "me@example.org"));
        // Two nulls never count as the same identity.
        Assert.False(TextNormalizer.AreEquivalent(null, null));
        // Even identical strings are not equivalent once they hold a non-ASCII letter.
        Assert.False(TextNormalizer.AreEquivalent("mé@example.org", "mé@example.org"));
    }
}
