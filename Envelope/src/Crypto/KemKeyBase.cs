using System;

namespace Crypto;

/// <summary>
/// An ML-KEM key as the hybrid key wrapper hands it out; its owner disposes it.
/// </summary>
public interface KemKeyBase : IDisposable
{
}
