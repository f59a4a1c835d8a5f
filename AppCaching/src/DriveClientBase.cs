/*
 * Adapts the generic drive client to an injected requestor and preparation delegate, so a subclass
 * only fixes the drive type. Logout asks the requestor first, then the token store; drive
 * preparation is passed unchanged to the injected preparable client.
 */
using System.Threading.Tasks;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.TokenManager;

namespace App.Caching
{
   public abstract class DriveClientBase<T> : DriveClient<T>, IPreparableDriveClient where T : IDriveType
   {

      private readonly IDriveRequestor<T> _requestor;
      private readonly IPreparableDriveClient _preparableDriveClient;

      protected DriveClientBase(IAccessTokenManager<T> accessTokenManager, IDriveRequestor<T> requestor, IPreparableDriveClient preparableDriveClient) : base(accessTokenManager)
      {
         _requestor = requestor;
         _preparableDriveClient = preparableDriveClient;
      }

      public override async Task<bool> LogoutUserAsync()
      {
         var access = await GetAccessTokenManager().GetAccessToken();

         // The stored token is removed only when the remote logout reports success; a failed
         // logout keeps it and returns false.
         if (await GetDriverRequestor().LogoutUserAsync(access.AccessToken))
            return await _tokenManager.RemoveAccessToken(access);
         else
            return false;

      }

      protected override IDriveRequestor<T> GetDriverRequestor()
      {
         return _requestor;
      }

      public void PrepareDrive(params string[] settings)
      {
         _preparableDriveClient.PrepareDrive(settings);
      }
   }
}
