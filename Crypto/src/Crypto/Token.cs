/*
 * Holds a code and a label and converts them to and from text. Format joins them between three
 * table strings. Parse finds each field after a start marker and reads up to the next closing
 * marker.
 */
using Localization;
using System.Runtime.CompilerServices;

namespace Crypto;

public class Token
{
    private string code;

    private string label;

    [SpecialName]
    public string GetCode()
    {
        return code;
    }

    [SpecialName]
    public void SetCode(string value)
    {
        code = value;
    }

    [SpecialName]
    public string GetLabel()
    {
        return label;
    }

    [SpecialName]
    public void SetLabel(string value)
    {
        label = value;
    }

    public Token()
    {
    }

    public Token(string code, string label)
    {
        SetCode(code);
        SetLabel(label);
    }

    public string Format()
    {
        return StringTable.GetString7() + GetCode() + StringTable.GetString8() + GetLabel() + StringTable.GetString9();
    }

    public static Token Parse(string text)
    {
        Token token = new Token();
        // The start is the marker's index plus a fixed 9 (plus 8 for the label), and the end is
        // the next closing marker at or after that start. Substring throws if that closing marker
        // is not found.
        int codeStart = text.IndexOf(StringTable.GetString10()) + 9;
        int codeEnd = text.IndexOf(StringTable.GetString11(), codeStart);
        token.SetCode(text.Substring(codeStart, codeEnd - codeStart));
        int labelStart = text.IndexOf(StringTable.GetString12()) + 8;
        int labelEnd = text.IndexOf(StringTable.GetString11(), labelStart);
        token.SetLabel(text.Substring(labelStart, labelEnd - labelStart));
        return token;
    }
}
