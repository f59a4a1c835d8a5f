/*
 * Downloads a drive file's content through the injected requestor and writes it into a local
 * directory. Before downloading, it checks that the target name cannot resolve to a path outside
 * that directory.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrireBex.Core.Entity;
using BrireBex.Core.Requestor;

namespace BrireBex.Core.Storage;

public class DriveFileStorage<T> : IDriveFileStorage<T> where T : IDriveType
{
    IDriveRequestor<T> driveManager;

    public DriveFileStorage(IDriveRequestor<T> driveManager)
    {
        this.driveManager = driveManager;
    }

    public async Task SaveFile(string fileId, string path, string name, string accessToken)
    {
        if(!Directory.Exists(path))
        {
            throw new Exception(path + " is not a valid directory");
        }
        // Resolving both paths and appending a separator makes the prefix test exact. With path
        // /data and name ../etc/x, the file resolves to /etc/x, which does not start with /data/
        // and is rejected. The trailing separator also stops a directory like /data2 from matching
        // /data.
        var baseDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)) + Path.DirectorySeparatorChar;
        var filePath = Path.GetFullPath(path + "/" + name);
        if (!filePath.StartsWith(baseDirectory, StringComparison.Ordinal))
        {
            throw new Exception(name + " is not a valid file name");
        }
        var response = await driveManager.GetFileContentAsync(accessToken, fileId, null, null);
        using (FileStream fs = File.Create(filePath))
        {
            if(fs.CanWrite)
            {
                    // The buffer is sized from the stream's Length. The loop reads until the
                    // buffer is full or the stream ends, and only the bytes actually read are
                    // written.
                    byte[] buffer = new byte[response.Length];
                    int offset = 0, read;
                    while (offset < buffer.Length && (read = response.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                    fs.Write(buffer, 0, offset);
                response.Close();
                fs.Close();
            }
            else
            {
                response.Close();
                fs.Close();
                throw new Exception("Error while creating the file");
            }
            
        }
    }

    public async Task SaveFile(DriveFileEntity driveFile, string path, string accessToken)
    {
        await SaveFile(driveFile.Id!, path, driveFile.Name!, accessToken);
    }
}
