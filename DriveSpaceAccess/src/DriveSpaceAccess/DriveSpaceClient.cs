/*
 * Drive client that fetches a current access token before each site or drive-space query and
 * passes it to a requestor. It keeps two requestor references: the base one for site listings, and
 * a drive-scoped one that SelectDrive swaps in and that the base class reaches through
 * GetDriverRequestor. An optional second token manager widens consent by asking for all scopes,
 * and it stores the new token only if it belongs to the same account.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Resources;
using Auth;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using BrireBex.Core.Exceptions;
using BrireBex.Core.Requestor;
using BrireBex.Core.TokenManager;

namespace DriveSpaceAccess;

public class DriveSpaceClient : DriveClient<IOneDriveDriveType>, IDriveSpaceClient
{
    private readonly IAccessTokenManager<IOneDriveDriveType> accessTokenManagerRef;
    private readonly IDriveRequestor<IOneDriveDriveType> requestorRef;
    private IDriveRequestor<IOneDriveDriveType> scopeRequestorRef;
    private Auth.AccessTokenManager? userAuthRef;

    public DriveSpaceClient(IAccessTokenManager<IOneDriveDriveType> accessTokenManager,
        IDriveRequestor<IOneDriveDriveType>
            requestor) : base(accessTokenManager)
    {
        this.accessTokenManagerRef = accessTokenManager;
        this.requestorRef = requestor;
        // Until SelectDrive is called, the base class works through the unscoped requestor.
        this.scopeRequestorRef = requestor;
    }

    public DriveSpaceClient(IAccessTokenManager<IOneDriveDriveType> accessTokenManager,
        IDriveRequestor<IOneDriveDriveType>
            requestor,
        Auth.AccessTokenManager userAuthRef) : this(accessTokenManager, requestor)
    {
        this.userAuthRef = userAuthRef;
    }

    public override string DriveTypeName => StringTable.GetString8();

    public override async Task<bool> LogoutUserAsync()
    {
        // Removes whichever token the manager returns right now, and the returned flag comes from
        // that removal.
        var accessTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await this.accessTokenManagerRef.RemoveAccessToken(accessTokenEntity);
    }

    public void SelectDrive(string driveId)
    {
        // Each call builds the scope from the base requestor, so scopes never stack; the site
        // queries below keep using the unscoped requestor.
        scopeRequestorRef = requestorRef.ForDrive(driveId);
    }

    public async Task<List<DriveSiteEntity>> GetDriveSitesAsync()
    {
        var accessTokenResponse = await GetAccessTokenManager().GetAccessToken();
        return await requestorRef.GetDriveSitesAsync(accessTokenResponse.AccessToken);
    }

    public async Task<List<DriveSiteEntity>> SearchDriveSitesAsync(string query)
    {
        var accessTokenResponse = await GetAccessTokenManager().GetAccessToken();
        return await requestorRef.SearchDriveSitesAsync(accessTokenResponse.AccessToken, query);
    }

    public async Task<List<DriveSpaceEntity>> GetSiteDriveSpacesAsync(DriveSiteEntity driveSiteEntity)
    {
        var accessTokenResponse = await GetAccessTokenManager().GetAccessToken();
        return await requestorRef.GetSiteDriveSpacesAsync(accessTokenResponse.AccessToken, driveSiteEntity);
    }

    public async Task RequestDriveSpacesConsentAsync()
    {
        // Only the constructor that takes a user-auth manager sets this field, so an instance
        // built with two arguments always fails here.
        if (userAuthRef == null)
        {
            throw new InvalidOperationException(StringTable.GetString104());
        }

        var accessTokenEntityForUserEmail = await GetAccessTokenManager().GetAccessToken();

        var newAccessToken = await userAuthRef.GetAccessTokenAsync(AuthScopes.AllScopes);

        // Comparing account ids stops a token for a different signed-in account from replacing the
        // current one; the error message names the expected email.
        if (newAccessToken.AccountId != accessTokenEntityForUserEmail.AccountId)
        {
            throw new ApimConsentDeniedException(
                $"{StringTable.GetString105()}{accessTokenEntityForUserEmail.Email}");
        }

        await accessTokenManagerRef.SetAccessToken(newAccessToken);
    }

    protected override IDriveRequestor<IOneDriveDriveType> GetDriverRequestor()
    {
        return scopeRequestorRef;
    }
}
