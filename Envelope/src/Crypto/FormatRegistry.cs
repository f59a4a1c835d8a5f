/*
 * Builds PEM certificate signing requests and resolves encryption formats. BuildCsrPem turns the
 * subject fields into an X.509 name, signs a PKCS#10 request with the private key using SHA-256
 * with RSA, and writes it as PEM; IJwtIssuer.Issue returns the same result. FormatRegistry keeps
 * one shared CbcFormat and one shared StreamingFormat keyed by kind. It finds a format by kind, by
 * name, or by which name appears as an entry in a ZIP archive.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using bc;
using Support;

namespace Crypto;

public class CertificateRequestBuilder : IJwtIssuer
{
        public string BuildCsrPem(
                Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair,
                string email,
                string country,
                string organization,
                string organizationalUnit,
                string commonName,
                string locality
        )
        {
                var attributes = new Dictionary<Org.BouncyCastle.Asn1.DerObjectIdentifier, string> {
                        { Org.BouncyCastle.Asn1.X509.X509Name.CN, commonName },
                        { Org.BouncyCastle.Asn1.X509.X509Name.O, organization },
                        { Org.BouncyCastle.Asn1.X509.X509Name.L, locality },
                        { Org.BouncyCastle.Asn1.X509.X509Name.C, country },
                        { Org.BouncyCastle.Asn1.X509.X509Name.OU, organizationalUnit },
                        { Org.BouncyCastle.Asn1.X509.X509Name.EmailAddress, email }
                };
                // The subject's attribute order is the reverse of the dictionary's key enumeration
                // order.
                var subject = new Org.BouncyCastle.Asn1.X509.X509Name(attributes.Keys.Reverse().ToList(), attributes);
                // SHA-256 with RSA needs an RSA private key, so the key pair passed in must be
                // RSA.
                var signatureFactory = new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory(
                        Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Sha256WithRsaEncryption.Id,
                        keyPair.Private
                );
                // An empty attribute set means the request carries no extensions or other request
                // attributes.
                var requestAttributes = new Org.BouncyCastle.Asn1.DerSet();
                var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(
                        signatureFactory,
                        subject,
                        keyPair.Public,
                        requestAttributes
                );

                request.Verify();

                using var writer = new StringWriter();
                var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(writer);

                pemWriter.WriteObject(request);
                // Flushing pushes all PEM text into the StringWriter before it is read.
                pemWriter.Writer.Flush();

                return writer.ToString();
        }

        string IJwtIssuer.Issue(Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair, string email, string country, string organization, string organizationalUnit, string commonName, string locality)
                => BuildCsrPem(keyPair, email, country, organization, organizationalUnit, commonName, locality);
}

internal static class FormatRegistry {
        /// <summary>
        /// ToDictionary throws on a duplicate kind, so each registered format must report a
        /// distinct GetKind.
        /// </summary>
        private static readonly IReadOnlyDictionary<FormatKind, EncryptionFormat> Formats = new EncryptionFormat[] {
                new CbcFormat(),
                new StreamingFormat()
        }.ToDictionary(static format => format.GetKind());

        public static EncryptionFormat GetFormat(FormatKind kind) {
                // An unregistered kind throws KeyNotFoundException.
                return Formats[kind];
        }

        public static EncryptionFormat FindFormatByName(string name) {
                // Returns null for an unknown name; LengthCalculator turns that into a
                // CryptoException.
                return Formats.Values.FirstOrDefault(format => format.GetName() == name);
        }

        /// <summary>
        /// If an archive holds entries for both format names, the format met first in the
        /// dictionary's enumeration wins.
        /// </summary>
        public static EncryptionFormat FindFormatInArchive(ZipArchive archive) {
                // A format is picked by the presence of an archive entry with its name. If none is
                // present, CryptoException is thrown.
                return Formats.Values.FirstOrDefault(format => archive.GetEntry(format.GetName()) is not null) ?? throw new CryptoException(Messages.NoSupportedFormat());
        }

        public static EncryptionFormat DetectFormat(byte[] data) {
                // The data is wrapped read-only, and both archive and stream are disposed after
                // detection; the returned format is a registry instance that does not depend on
                // them. Non-ZIP data makes ZipArchive throw InvalidDataException.
                using var stream = new MemoryStream(data, false);
                using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
                return FindFormatInArchive(archive);
        }
}
