/*
 * Registers a drive client for INextcloudDrive. The base class receives the token manager,
 * requestor and preparable client, and the type name comes from a string table entry.
 */
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.TokenManager;
using BrireBex.Core.Utils;
using Microsoft.Extensions.Logging;
using Resources;

namespace App.Caching
{
    public class DriveDefinition : DriveClientBase<INextcloudDrive>
    {
        public override string DriveTypeName => StringTable.GetString04();

        public DriveDefinition(IAccessTokenManager<INextcloudDrive> accessTokenManager, IDriveRequestor<INextcloudDrive> driveRequestor, IPreparableDriveClient preparableDriveClient) : base(accessTokenManager, driveRequestor, preparableDriveClient)
        {
        }
    }
}
