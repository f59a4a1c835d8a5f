using System.Net;

namespace SELSAVIA.NextcloudGateway;

// The page a person opens from the link a login flow hands out, rendered from an embedded template
// with the flow's state and a message.
internal static class LoginFlowPage
{
    private const string StatePlaceholder = "{{state}}";
    private const string MessagePlaceholder = "{{message}}";

    /// <summary>
    /// Read once when the type is first used; a missing resource fails here and not on each render.
    /// </summary>
    private static readonly string Template = ReadTemplate();

    /// <summary>
    /// The state is filled in as raw text and only the message is HTML-encoded, so a message cannot
    /// inject markup into the page.
    /// </summary>
    public static string Render(LoginFlowPageState state, string message) => Template
        .Replace(StatePlaceholder, state.ToString().ToLowerInvariant())
        .Replace(MessagePlaceholder, WebUtility.HtmlEncode(message));

    /// <summary>
    /// The resource name is the class's full name plus ".html"; renaming the class or namespace
    /// needs the embedded file to be renamed with it.
    /// </summary>
    private static string ReadTemplate()
    {
        using Stream stream = typeof(LoginFlowPage).Assembly.GetManifestResourceStream(
            typeof(LoginFlowPage).FullName + ".html")!;
        using var reader = new StreamReader(stream);

        return reader.ReadToEnd();
    }
}
