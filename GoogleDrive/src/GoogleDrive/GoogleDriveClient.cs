/*
 * Google Drive client that hands the base DriveClient its token manager and keeps that manager and
 * a request sender for its own use. Logout gets the current token, sends a logout request with it,
 * then removes the stored token and returns the manager's result. The order matters: an exception
 * from the logout request stops the method before the token is removed.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Requestor;
using BrireBex.Core.TokenManager;
using System.Net.Http;
using System.Threading.Tasks;
using BrireBex.Core.Client;
using App.Strings;

namespace GoogleDrive {
    public class GoogleDriveClient : DriveClient<IGoogleDrive> {

        private IAccessTokenManager<IGoogleDrive> accessTokenManager;
        private HttpClient httpClient;
        private IDriveRequestor<IGoogleDrive> driveRequestor;

        public GoogleDriveClient(IAccessTokenManager<IGoogleDrive> accessTokenManager, IDriveRequestor<IGoogleDrive> driveRequestor) : base(accessTokenManager) {
            this.accessTokenManager = accessTokenManager;
            this.driveRequestor = driveRequestor;
        }

        public override string DriveTypeName => GoogleApiStrings.GetString8();


        public override async Task<bool> LogoutUserAsync() {
            AccessTokenEntity accessToken = await base.GetAccessTokenManager().GetAccessToken();
            await this.GetDriverRequestor().LogoutUserAsync(accessToken.AccessToken);
            // Uses this.accessTokenManager, the same object passed to the base constructor. It
            // runs only after the remote logout has completed.
            return await this.accessTokenManager.RemoveAccessToken(accessToken);
        }

        /// <summary>
        /// The base class reaches the request sender given to the constructor through this
        /// override.
        /// </summary>
        protected override IDriveRequestor<IGoogleDrive> GetDriverRequestor() {
            return this.driveRequestor;
        }
    }
}
