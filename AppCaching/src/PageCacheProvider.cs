/*
 * Declares a cache provider that passes its mappers, HTTP client and working-path provider
 * unchanged to the generic drive client base.
 */
using System.Net.Http;
using BrireBex.Core.Mapper;
using BrireBex.Core.Provider;

namespace App.Caching
{
    public class PageCacheProvider(DriveFileMapper fileMapper, IDriveFileEntityChildrensMapper driveFileEntityChildrensMapper, HttpClient htmlClient, IWorkingPathProvider workingPath) : DriveClient2<INextcloudDrive>(fileMapper, driveFileEntityChildrensMapper, htmlClient, workingPath)
    {
    }
}
