// Stand-in for the unavailable WebDAVClient package: the client contract, only the members the Nextcloud
// drive client calls.
using WebDAVClient.Model;

namespace WebDAVClient
{
    public interface IClient
    {
        /// <summary>Scheme and host of the WebDAV server, e.g. https://host (paths are appended to it).</summary>
        string Server { get; set; }

        /// <summary>Folder that relative paths are resolved against; paths already under it are used as they are.</summary>
        string BasePath { get; set; }

        /// <summary>Lists a folder (PROPFIND with the given depth), without the folder itself.</summary>
        Task<IEnumerable<Item>> ListAsync(string path = "/", int? depth = 1);

        Task<Item> GetFolder(string path = "/");

        Task<Item> GetFile(string path = "/");

        Task<Stream> DownloadFile(string remoteFilePath, CancellationToken cancellationToken);

        /// <summary>Puts content as name inside the folder remoteFilePath; sends the properties set before as headers.</summary>
        Task<bool> Upload(string remoteFilePath, Stream content, string name);

        Task<bool> CreateDir(string remotePath, string name);

        /// <summary>Throws when the server refuses the deletion.</summary>
        Task DeleteFile(string path = "/");

        Task<bool> MoveFolder(string srcFolderPath, string dstFolderPath);

        Task<bool> MoveFile(string srcFilePath, string dstFilePath);

        /// <summary>Properties sent as request headers with the following requests.</summary>
        void SetProperties(Dictionary<string, string> properties);
    }
}
