/*
 * Helpers for bridge messages. They round-trip BridgeMessage, and a pair made of an AES key and a
 * validation code, through JSON with ProfilePathProvider's shared serializer options. They also
 * convert plain strings to and from UTF-8 Base64.
 */
using System;
using System.Text;
using System.Text.Json;
using App.Drives;

namespace BRADENOR.Services.Bridge;

public static class BridgeTools
{    
    public const string BRIDGE_PREFIX = "bridge.";

    public static string Serialize(this BridgeMessage msg)=> JsonSerializer.Serialize(msg, ProfilePathProvider.GetJsonOptions());
    public static BridgeMessage? Deserialize(string msg) => JsonSerializer.Deserialize<BridgeMessage>(msg, ProfilePathProvider.GetJsonOptions());
    /// <summary>
    /// The byte overload decodes the bytes as UTF-8 text before parsing, so output from Serialize
    /// encoded as UTF-8 parses back.
    /// </summary>
    public static BridgeMessage? Deserialize(byte[] msg) => JsonSerializer.Deserialize<BridgeMessage>(UnicodeEncoding.UTF8.GetString(msg), ProfilePathProvider.GetJsonOptions());


    /// <summary>
    /// Both byte arrays become Base64 string fields so the payload is plain JSON; AesAndCode
    /// reverses this.
    /// </summary>
    public static string AesAndCodePayload(byte[] cryptaeskey, byte[] validationCode)
        =>  JsonSerializer.Serialize(new AesAndCodePayload
            { AesKey = Convert.ToBase64String(cryptaeskey), Code = Convert.ToBase64String(validationCode) }, ProfilePathProvider.GetJsonOptions());


    public static (byte[] aeskey, byte[] validationCode) AesAndCode(string payload)
    {
        var obj=JsonSerializer.Deserialize<AesAndCodePayload>(payload, ProfilePathProvider.GetJsonOptions());
        // Invalid Base64 in either field throws a FormatException.
        return (Convert.FromBase64String(obj.AesKey), Convert.FromBase64String(obj.Code));
    }


    /// <summary>
    /// For example, "hi" becomes the bytes 0x68 0x69, which encode as "aGk=".
    /// </summary>
    public static string ToB64String(string clear)
    {
        byte[] bytArr = Encoding.UTF8.GetBytes(clear);
        return Convert.ToBase64String(bytArr);
    }


    public static string FromB64String(string encoded)
    {
        byte[] bytArr = Convert.FromBase64String(encoded);
        return Encoding.UTF8.GetString(bytArr);
    }
}
