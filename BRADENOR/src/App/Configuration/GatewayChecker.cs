using Avalonia.Controls;

namespace App.Configuration
{
    /// <summary>
    /// Puts the gateway's address on the clipboard of the window a control stands in.
    /// </summary>
    public static class GatewayChecker
    {
        /// <summary>
        /// False when the control is in no window, or there is nothing to copy.
        /// </summary>
        public static async Task<bool> CopyTextToClipboard(Control control, string text)
        {
            var clipboard = TopLevel.GetTopLevel(control)?.Clipboard;
            if (clipboard == null || string.IsNullOrEmpty(text))
                return false;
            await clipboard.SetTextAsync(text);
            return true;
        }

        public static Task CopyToClipboardAsync(this Control control, string text) => CopyTextToClipboard(control, text);
    }
}
