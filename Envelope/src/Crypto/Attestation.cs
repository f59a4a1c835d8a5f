/*
 * Produces and checks signed JSON attestations that bind a list of named byte blobs and a secret
 * to a certificate. SerializeSigned writes the version, type, per-entry hashes, an HMAC digest of
 * the secret, the bundle's certificate PEM, the issue time and optional claims, then signs the
 * JSON with the bundle's key pair. Parse rebuilds the hashes and digest from the caller's entries
 * and secret. It accepts the document only if every field matches and the signature verifies
 * against the embedded certificate. Parse returns a Missing, Invalid or Verified Attestation.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Attestation;
using bc;
using Envelope;
using Support;

namespace Crypto;

/// <summary>
/// Holds a status, a signer certificate and claims. Equality, hashing, ToString, Clone and
/// Deconstruct follow the record pattern over those three fields, and public setters let them
/// change after construction.
/// </summary>
public sealed class Attestation : IEquatable<Attestation> {
	private AttestationStatus status;
	private X509Certificate2 certificate;
	private JsonObject claims;
	private const int FormatVersion = 1;
	private const string AttestationType = "selsavia-attestation";
	private const string SecretDomain = "lormeto-selsavia-attestation-v1";

	public Attestation(AttestationStatus status, X509Certificate2 certificate, JsonObject claims) {
		this.status = status;
		this.certificate = certificate;
		this.claims = claims;
	}

	/// <summary>
	/// 每個 entry 以 (識別符, 位元組) 配對傳入；方法內部透過 SHA-256 計算摘要。
	/// </summary>
	internal static JsonArray BuildHashArray(IEnumerable<KeyValuePair<string, byte[]>> entries) {
		var hashes = new JsonArray();

		// Each entry becomes a two-element array holding the key and the Base64Url SHA-256 of the
		// value, kept in input order; duplicate keys are kept, and no entries gives an empty
		// array.
		foreach (var entry in entries) {
			hashes.Add(new JsonArray(
				JsonValue.Create(entry.Key),
				JsonValue.Create(Base64Url.EncodeToString(SHA256.HashData(entry.Value)))
			));
		}

		return hashes;
	}

	internal static byte[] SerializeSigned(IEnumerable<KeyValuePair<string, byte[]>> entries, byte[] secret, CertificateBundle bundle) {
		// The version is written as the literal 1 and Parse requires exactly 1, so the two must
		// change together.
		var document = new JsonObject
		{
			[Messages.VersionField()] = 1,
			[Messages.TypeField()] = Messages.AttestationTypeValue(),
			[Messages.HashesField()] = BuildHashArray(entries),
			[Messages.SecretField()] = ComputeSecretDigest(secret),
			[Messages.CertificateField()] = bundle.GetPem(),
			[Messages.IssuedAtField()] = UtcDateFormatter.FormatUtc(bundle.GetIssuedAt())
		};

		// Claims are deep-cloned because a JsonNode can have only one parent; attaching the
		// bundle's object directly would fail if it already sat in another document.
		if (bundle.GetClaims() is not null) {
			document[Messages.ClaimsField()] = bundle.GetClaims().DeepClone();
		}

		// The signed object is serialized to compact JSON and returned as UTF-8 bytes, the form
		// Parse reads back.
		return Encoding.UTF8.GetBytes(JsonSigner.SignJson(document, bundle.GetKeyPair()).ToJsonString());
	}

	internal static Attestation Parse(byte[] payload, IEnumerable<KeyValuePair<string, byte[]>> entries, byte[] secret) {
		// A null payload means no attestation at all and yields the shared EmptyToken with status
		// Missing, unlike malformed input, which yields InvalidToken.
		if (payload is null) {
			return EmptyToken;
		}

		try {
			// A payload that parses to something other than an object is replaced by an empty
			// object, so it goes through the same checks as an object lacking every field.
			var parsed = JsonNode.Parse(payload) as JsonObject ?? new JsonObject();
			var document = parsed;
			var claimsNode = document[Messages.ClaimsField()];
			// The certificate is read before any check, so a missing or malformed PEM shows up as
			// an exception here; the catch below turns the listed kinds into InvalidToken.
			var signer = X509Certificate2.CreateFromPem(JsonNodeHelper.GetString(document, Messages.CertificateField()));
			// Every check must pass. The hash array must equal one rebuilt from the caller's
			// entries element by element and in order, so entries must come in the same order as
			// given to SerializeSigned. The secret digest must match, claims must be absent or an
			// object, the issue time must parse, and the signature must verify against the
			// embedded certificate.
			if (
				JsonNodeHelper.HasIntValue(document, Messages.VersionField(), 1) &&
				JsonNodeHelper.GetString(document, Messages.TypeField()) == Messages.AttestationTypeValue() &&
				JsonNode.DeepEquals(document[Messages.HashesField()], BuildHashArray(entries)) &&
				JsonNodeHelper.GetString(document, Messages.SecretField()) == ComputeSecretDigest(secret) &&
				(claimsNode is null || claimsNode is JsonObject) &&
					UtcDateFormatter.TryParseUtc(JsonNodeHelper.GetString(document, Messages.IssuedAtField()), out var issuedAt) &&
					JsonSigner.VerifyJsonSignature(document, signer)
			) {
				// Claims are cloned into a parentless object that callers can attach elsewhere; an
				// absent claims node gives null claims.
				return new(AttestationStatus.Verified, signer, (JsonObject)claimsNode?.DeepClone());
			}

			return InvalidToken;
		} catch (Exception error) when (error is JsonException or CryptographicException or ArgumentException) {
			return InvalidToken;
		}
	}

	private static string ComputeSecretDigest(byte[] secret) {
		// The secret is the HMAC-SHA256 key and the fixed domain string, as ASCII bytes, is the
		// message, so the same secret always yields the same Base64Url digest.
		return Base64Url.EncodeToString(HMACSHA256.HashData(secret, Encoding.ASCII.GetBytes(Messages.SecretDomainValue())));
	}

	public override string ToString() {
		var builder = new StringBuilder();
		builder.Append(Messages.AttestationTypeName());
		builder.Append(Messages.RecordOpen());
		// PrintMembers always returns true, so the text always has a space before the closing
		// brace.
		if (PrintMembers(builder)) {
			builder.Append(' ');
		}

		builder.Append('}');
		return builder.ToString();
	}

	private bool PrintMembers(StringBuilder builder) {
		// Throws InsufficientExecutionStackException instead of overflowing the stack if member
		// formatting recurses deeply.
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(Messages.StatusLabel());
		builder.Append(GetStatus().ToString());
		builder.Append(Messages.CertificateLabel());
		builder.Append(GetCertificate());
		builder.Append(Messages.ClaimsLabel());
		builder.Append(this.GetClaims());
		return true;
	}

	public static bool operator !=(Attestation left, Attestation right) {
		return !(left == right);
	}

	public static bool operator ==(Attestation left, Attestation right) {
		return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
	}

	public override bool Equals(object obj) {
		return Equals(obj as Attestation);
	}

	public bool Equals(Attestation other) {
		// Claims are compared with JsonObject's own Equals through the default comparer, not with
		// the structural JsonNode.DeepEquals that Parse uses.
		return ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<AttestationStatus>.Default.Equals(status, other.status) && EqualityComparer<X509Certificate2>.Default.Equals(certificate, other.certificate) && EqualityComparer<JsonObject>.Default.Equals(claims, other.claims));
	}

	public override int GetHashCode() {
		// Hashes the same four values Equals compares, so equal instances hash alike; the
		// multiplications wrap on overflow in the default unchecked context.
		return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<AttestationStatus>.Default.GetHashCode(status)) * -1521134295 + EqualityComparer<X509Certificate2>.Default.GetHashCode(certificate)) * -1521134295 + EqualityComparer<JsonObject>.Default.GetHashCode(claims);
	}

	public Attestation Clone() {
		// Shallow copy: the clone shares the certificate and claims objects, so changing the
		// claims of one is seen through the other.
		return new(this);
	}

	private Attestation(Attestation original) : this(original.status, original.certificate, original.claims) {
	}

	public void Deconstruct(out AttestationStatus status, out X509Certificate2 certificate, out JsonObject claims) {
		status = GetStatus();
		certificate = GetCertificate();
		claims = GetClaims();
	}

	private Type EqualityContract => this.GetType();

	public AttestationStatus GetStatus() {
		return status;
	}

	public void SetStatus(AttestationStatus value) {
		status = value;
	}

	public X509Certificate2 GetCertificate() {
		return certificate;
	}

	public void SetCertificate(X509Certificate2 value) {
		certificate = value;
	}

	public JsonObject GetClaims() {
		return claims;
	}

	public void SetClaims(JsonObject value) {
		claims = value;
	}

	/// <summary>
	/// These three tokens are shared instances handed to every caller, so calling their setters
	/// would change the result each of those callers sees.
	/// </summary>
	internal static readonly Attestation EmptyToken = new(AttestationStatus.Missing, null, null);

	internal static readonly Attestation InvalidToken = new(AttestationStatus.Invalid, null, null);

	internal static readonly Attestation UnverifiedToken = new(AttestationStatus.Unverified, null, null);
}
