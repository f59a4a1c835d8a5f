using System;
using System.Collections.Generic;

namespace Envelope;

/// <summary>
/// Supplies the content key of a container being written, the header entries that carry it and
/// the signed payload-key entry computed over those header entries (null when none is written).
/// </summary>
internal interface SecretSource : IDisposable
{
    byte[] CreateKey();

    void SetKey(byte[] key);

    IReadOnlyList<KeyValuePair<string, byte[]>> GetHeaderEntries();

    byte[] WrapPayloadKey(IReadOnlyList<KeyValuePair<string, byte[]>> entries);
}
