/*
 * Holds a message that is either given directly or looked up by resource key; when no resource
 * matches, the key itself becomes the message.
 */
using System.Resources;
using App.Localization2;

namespace Core;

public class LocalizedText
{
    public LocalizedText(string message, string text, string category)
    {
        Category = category;
        Message = message;
        Text = text;
    }

    public LocalizedText(string key)
    {
        Message = Translate(key);
    }

    /// <summary>
    /// With an argument, the translated text is used as a format string; for example "Saved {0}"
    /// with "a.txt" gives "Saved a.txt". Both key-based constructors leave Text and Category null.
    /// </summary>
    public LocalizedText(string key, string argument)
    {
        string format = Translate(key);
        Message = string.Format(format, argument);
    }

    public string Text { get; private set; }

    public string Message { get; }

    public string Category { get; }

    private string Translate(string key)
    {
        var resources = new ResourceManager(StringTable.ResourceBaseName(), typeof(LocalizedText).Assembly);
        if (resources.GetString(key) != null)
            return resources.GetString(key);
        return key;
    }
}
