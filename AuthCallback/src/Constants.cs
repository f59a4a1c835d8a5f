namespace AuthCallback
{
    /// <summary>
    /// Plain values of the browser launcher and the loopback callback listener.
    /// </summary>
    internal static class Constants
    {
        internal static class Url
        {
            public const string Separator = "/";
            public const string QueryStart = "?";
            public const string QuerySeperator = "&";
            public const string QueryFormat = "{0}={1}";
            /// <summary>
            /// cmd treats a bare &amp; as a command separator; ^&amp; passes it through literally.
            /// </summary>
            public const string Caret = "^&";
            public const string Browser = "cmd";
            /// <summary>
            /// start opens the address with its default program and /c closes cmd afterwards; the
            /// trailing space separates the address.
            /// </summary>
            public const string Args = "/c start ";
            public const string OsError = "No browser launcher is known for this operating system.";
        }

        /// <summary>
        /// Both read BROWSER once when the class initializes, so later changes are not seen.
        /// </summary>
        internal static class Urls
        {
            /// <summary>The BROWSER environment variable names another opener.</summary>
            public static readonly string LinuxBrowser = Environment.GetEnvironmentVariable("BROWSER") ?? "xdg-open";
            public static readonly string OsxBrowser = Environment.GetEnvironmentVariable("BROWSER") ?? "open";
        }

        internal static class Networking
        {
            /// <summary>
            /// Ends with a colon so only the port number is appended.
            /// </summary>
            public const string Localhost = "http://localhost:";
            public const string Ip = "127.0.0.1";
            public const string ListenerErrMsg = "The callback listener is not listening.";
            public const string RequestTreatedMsg = "Sign-in received. You can close this window.";
        }
    }
}
