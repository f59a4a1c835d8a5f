/*
 * Describes one drive inside a site, as returned by GetSiteDriveSpacesAsync. Besides its own id,
 * name, type and optional WebUrl, it repeats the owning site's id and name, so a space can be
 * shown or grouped without its DriveSiteEntity.
 */
namespace BrireBex.Core.Entity
{
    public class DriveSpaceEntity
    {
        protected string id;
        protected string name;
        protected string driveType;
        protected string siteId;
        protected string siteName;
        protected string? webUrl;

        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string DriveType { get => driveType; set => driveType = value; }
        public string SiteId { get => siteId; set => siteId = value; }
        public string SiteName { get => siteName; set => siteName = value; }
        public string? WebUrl { get => webUrl; set => webUrl = value; }
    }
}
