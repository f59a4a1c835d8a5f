/*
 * Opens a browser on a base URL with a set of named parameters.
 */
namespace BrireBex.Core.Utils;

public interface IBrowserOpener
{
    public void OpenBrowserOnUrl(string baseUrl, Dictionary<string, string> parameters);
}
