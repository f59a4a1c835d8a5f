namespace SELSAVIA.NextcloudGateway
{
    /// <summary>
    /// The scratch area the gateway writes the files it relays through, including chunked uploads
    /// awaiting assembly.
    /// </summary>
    internal sealed class GatewayWorkspace
    {
        private const string UploadsFolder = "uploads";

        private readonly string _root;


        public GatewayWorkspace(string root)
        {
            _root = root;
        }


        /// <summary>
        /// Removing first means leftovers from an earlier run, including half-assembled uploads,
        /// never carry over.
        /// </summary>
        public void Reset()
        {
            Remove();
            Directory.CreateDirectory(_root);
        }


        public void Remove()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, recursive: true);
        }


        /// <summary>A file in the workspace, under a fresh unique name.</summary>
        public string NewFile() => Path.Combine(_root, Guid.NewGuid().ToString("N"));


        /// <summary>The folder an account's chunked upload is assembled in while its chunks arrive.</summary>
        public string UploadFolder(GatewayAccount account, string transfer) =>
            Path.Combine(_root, UploadsFolder, GatewayTools.HashOf(account.Id), transfer);
    }
}
