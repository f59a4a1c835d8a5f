/*
 * Mutable key and value string pair. BuildEntries creates one per name, leaving the value null
 * when none applies.
 */
using System.Runtime.CompilerServices;

namespace Crypto;

public class PairItem
{
    private string key;

    private string value;

    [SpecialName]
    public string GetKey()
    {
        return key;
    }

    [SpecialName]
    public void SetKey(string newKey)
    {
        key = newKey;
    }

    [SpecialName]
    public string GetValue()
    {
        return value;
    }

    [SpecialName]
    public void SetValue(string newValue)
    {
        value = newValue;
    }
}
