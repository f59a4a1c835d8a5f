/*
 * Subclass that exposes only LocalizedText's two key-based translating constructors.
 */
using Core;

namespace App.Drives;

public class LocalizedNotice : LocalizedText
{
    public LocalizedNotice(string key)
        : base(key)
    {
    }

    public LocalizedNotice(string key, string argument)
        : base(key, argument)
    {
    }
}
