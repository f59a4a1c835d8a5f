/*
 * Shared helpers: a dictionary lookup that returns default for a missing key, and a random string
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
namespace BrireBex.Core.Utils;
public static class StaticTools
{
    public static T? Get<T, U>(this Dictionary<U, T> dic, U key)
    {
        if (dic.TryGetValue(key, out var value))
        {
            return value;
        }
        return default;
    }

    private static readonly Random random = new();

    /// <summary>
    /// Each of the length characters is drawn independently from 36 uppercase letters and digits
    /// using the cryptographic generator.
    /// </summary>
    public static string RandomString(int length)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        return new string(Enumerable.Repeat(chars, length)
          .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
    }
}
