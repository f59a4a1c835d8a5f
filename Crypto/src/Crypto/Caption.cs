/*
 * Holds a title and a subtitle string with plain get and set methods, with no validation and no
 * defaults beyond null.
 */
using System.Runtime.CompilerServices;

namespace Crypto;

public class Caption
{
    private string title;

    private string subtitle;

    [SpecialName]
    public string GetTitle()
    {
        return title;
    }

    [SpecialName]
    public void SetTitle(string value)
    {
        title = value;
    }

    [SpecialName]
    public string GetSubtitle()
    {
        return subtitle;
    }

    [SpecialName]
    public void SetSubtitle(string value)
    {
        subtitle = value;
    }
}
