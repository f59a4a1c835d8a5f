// Stand-in for the unavailable WebDAVClient package: one entry of a WebDAV PROPFIND reply, with only the
// members the Nextcloud drive client reads.
namespace WebDAVClient.Model
{
    public class Item
    {
        public string Href { get; set; }
        public string DisplayName { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? LastModified { get; set; }
        public bool IsCollection { get; set; }
        public string ContentType { get; set; }
        public long? ContentLength { get; set; }
    }
}
