using System.Text.Json.Serialization;

namespace App.Drives;

/// <summary>
/// A group of the user as the account API lists it: its name, whether its key is published, and
/// its public key (PEM).
/// </summary>
public class GroupDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("keyPublished")]
    public bool KeyPublished { get; set; }

    [JsonPropertyName("pubKey")]
    public string PubKey { get; set; }
}
