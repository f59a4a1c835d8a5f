using System;
using System.Collections.Generic;

namespace BRADENOR.Models;

/// <summary>
/// The signed-in user's profile as kept in the profile file: identity, key pairs (encrypted PEM
/// text), the account certificate and the platforms pinned by pairing.
/// </summary>
public class UserProfile
{
    public Guid Id { get; set; }
    public Guid DeviceId { get; set; }
    public string? Name { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
    public string? KeyPair { get; set; }
    public string? SigKeyPair { get; set; }
    public string? KemKeyPair { get; set; }
    public string? Certificat { get; set; }
    public List<string> PinnedPlatforms { get; set; } = new();

    public bool HasCertificate() => !string.IsNullOrWhiteSpace(Certificat);
}
