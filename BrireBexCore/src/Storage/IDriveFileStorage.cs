/*
 * Saves a drive file to a local path, given either its id and name or its entity, plus a token.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Storage;

public interface IDriveFileStorage<T> where T : IDriveType
{
    public Task SaveFile(string fileId, string path, string name, string accessToken);

    public Task SaveFile(DriveFileEntity entity, string path, string accessToken);
}
