/*
 * Both key failures and decryption failures derive from CryptoException, so a single catch of that
 * type handles either one.
 */
using System;

namespace Crypto;

public class CryptoException : Exception
{
    public CryptoException(string message) : base(message)
    {
    }
}

public class InvalidKeyException : CryptoException
{
    public InvalidKeyException(string message) : base(message)
    {
    }
}

public class DecryptionException : CryptoException
{
    public DecryptionException(string message) : base(message)
    {
    }
}
