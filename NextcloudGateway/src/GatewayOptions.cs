namespace SELSAVIA.NextcloudGateway
{
    /// <summary>
    /// What the gateway must know before the first request arrives.
    /// </summary>
    public sealed class GatewayOptions
    {
        /// <summary>The port to listen on.</summary>
        public int Port { get; set; }


        /// <summary>
        /// The name of the Nuage implementation, reported to Nextcloud clients in the status response.
        /// </summary>
        public string ProductName { get; set; } = "Nuage";


        /// <summary>
        /// Where the gateway keeps the files it holds only while relaying.
        /// </summary>
        public string WorkingDirectory { get; set; } =
            Path.Combine(Path.GetTempPath(), "SELSAVIA.NextcloudGateway");
    }
}
