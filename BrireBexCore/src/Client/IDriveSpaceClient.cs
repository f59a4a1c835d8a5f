/*
 * Picks one drive by id, lists or searches sites, lists each site's drive spaces, and requests
 * consent for those spaces.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Client;

public interface IDriveSpaceClient
{
    void SelectDrive(string driveId);
    
    Task<List<DriveSiteEntity>> GetDriveSitesAsync();

    Task<List<DriveSiteEntity>> SearchDriveSitesAsync(string query);
    
    Task<List<DriveSpaceEntity>> GetSiteDriveSpacesAsync(DriveSiteEntity site);
    Task RequestDriveSpacesConsentAsync();
}
