/*
 * Describes a site listed by the drive-site calls of DriveRequestor; only WebUrl is declared
 * nullable.
 */
namespace BrireBex.Core.Entity
{
    public class DriveSiteEntity
    {
        protected string id;
        protected string name;
        protected string? webUrl;

        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string? WebUrl { get => webUrl; set => webUrl = value; }
    }
}
