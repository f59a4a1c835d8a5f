/*
 * Holds what SerializeSigned needs to sign an attestation, maps a format name to its plaintext
 * length, and pairs a stream with its Attestation. CertificateBundle can only be built through
 * Create, which first checks the PEM against the key pair. LengthCalculator looks the name up in
 * FormatRegistry and hands the length rule to the format found. AttestedStream is a mutable
 * record-style holder with value equality over its stream and attestation.
 */
using System;
using System.IO;
using Attestation;
using bc;
using Org.BouncyCastle.Crypto;
using Support;

namespace Crypto;

/// <summary>
/// All fields are readonly and set once, and the constructor is private, so every instance has
/// passed the check in Create.
/// </summary>
public sealed class CertificateBundle {
	private readonly AsymmetricCipherKeyPair keyPair;
	private readonly string pem;
	private readonly System.Text.Json.Nodes.JsonObject claims;
	private readonly DateTimeOffset issuedAt;

	private CertificateBundle(AsymmetricCipherKeyPair keyPair, string pem, System.Text.Json.Nodes.JsonObject claims, DateTimeOffset issuedAt) {
		this.keyPair = keyPair;
		this.pem = pem;
		this.claims = claims;
		this.issuedAt = issuedAt;
	}

	internal AsymmetricCipherKeyPair GetKeyPair() {
		return keyPair;
	}

	internal string GetPem() {
		return pem;
	}

	internal System.Text.Json.Nodes.JsonObject GetClaims() {
		return claims;
	}

	internal DateTimeOffset GetIssuedAt() {
		return issuedAt;
	}

	public static CertificateBundle Create(AsymmetricCipherKeyPair keyPair, string pem, System.Text.Json.Nodes.JsonObject claims, DateTimeOffset issuedAt) {
		// Returns null rather than throwing when HybridKeyWrapper.ParseCertificateForKey gives
		// null for this PEM and key pair, so callers must test the result before passing it to
		// SerializeSigned.
		if (HybridKeyWrapper.ParseCertificateForKey(pem, keyPair) is null) {
			return null;
		}

		return new(keyPair, pem, claims, issuedAt);
	}
}

public static class LengthCalculator {
	public static long CalculateLength(string name, long length) {
		// An unknown name throws CryptoException with the name appended. A known name
		// applies that format's own length rule, including its too-short check.
		return FormatRegistry.FindFormatByName(name)?.GetPlainLength(length) ?? throw new CryptoException(Messages.UnknownFormat() + name);
	}
}

/// <summary>
/// Pairs a stream with its Attestation; nothing here disposes the stream, so its creator stays
/// responsible for it.
/// </summary>
public sealed class AttestedStream : IEquatable<AttestedStream> {
	private System.IO.Stream stream;
	private Attestation attestation;

	public AttestedStream(Stream stream, Attestation attestation) {
		this.stream = stream;
		this.attestation = attestation;
	}

	public Stream GetStream() {
		return stream;
	}

	public void SetStream(Stream value) {
		stream = value;
	}

	public Attestation GetAttestation() {
		return attestation;
	}

	public void SetAttestation(Attestation value) {
		attestation = value;
	}

	public override string ToString() {
		var builder = new System.Text.StringBuilder();
		_ = builder.Append(Messages.AttestedStreamTypeName());
		_ = builder.Append(Messages.RecordOpen());
		if (PrintMembers(builder)) {
			_ = builder.Append(' ');
		}

		_ = builder.Append('}');
		return builder.ToString();
	}

	private bool PrintMembers(System.Text.StringBuilder builder) {
		System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
		_ = builder.Append(Messages.StreamLabel());
		_ = builder.Append(this.GetStream());
		_ = builder.Append(Messages.AttestationLabel());
		_ = builder.Append(GetAttestation());
		return true;
	}

	public static bool operator !=(AttestedStream left, AttestedStream right) {
		return !(left == right);
	}

	public static bool operator ==(AttestedStream left, AttestedStream right) {
		return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
	}

	public override bool Equals(object obj) {
		return Equals(obj as AttestedStream);
	}

	public bool Equals(AttestedStream other) {
		// Streams use Stream's default equality, which is reference identity, so two wrappers are
		// equal only over the same stream instance and equal attestations.
		return ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<System.IO.Stream>.Default.Equals(stream, other.stream) && System.Collections.Generic.EqualityComparer<Attestation>.Default.Equals(attestation, other.attestation));
	}

	public override int GetHashCode() {
		return ((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<System.IO.Stream>.Default.GetHashCode(stream)) * -1521134295 + System.Collections.Generic.EqualityComparer<Attestation>.Default.GetHashCode(attestation));
	}

	public AttestedStream Clone() {
		// Shallow copy: the clone wraps the same stream, so reading from or disposing one affects
		// the other.
		return new AttestedStream(this);
	}

	private AttestedStream(AttestedStream original) : this(original.stream, original.attestation) {
	}

	public void Deconstruct(out System.IO.Stream stream, out Attestation attestation) {
		stream = GetStream();
		attestation = GetAttestation();
	}

	private Type EqualityContract => this.GetType();
}
