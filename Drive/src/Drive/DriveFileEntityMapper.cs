/*
 * Builds DriveFileEntity objects, as LocalFileEntity instances, from local paths, reading folder
 * status, name, extension, dates and size from the disk at call time. MapMultiple takes a JSON
 * array of path strings, like the one DriveClientBase's listing produces, and maps each path;
 * MapSingle maps one path.
 */
using Microsoft.Extensions.Logging;
using System.Text.Json;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using System.IO;
using System.Collections.Generic;
using System;
using Text;

namespace Drive
{
    public class DriveFileEntityMapper : IDriveFileEntityMapper<ILocalDriveType>
    {
        private readonly ILogger<DriveFileEntityMapper> _logger;

        public DriveFileEntityMapper(ILogger<DriveFileEntityMapper> logger)
        {
            _logger = logger;
        }

        public List<DriveFileEntity> MapMultiple(string json)
        {
            try
            {
                List<DriveFileEntity> entities = new List<DriveFileEntity>();
                // JSON null deserializes to null and the loop then throws; every exception is
                // logged and rethrown.
                List<string>? paths = JsonSerializer.Deserialize<List<string>>(json);

                foreach (string path in paths!)
                {
                    // A path counts as a folder only if a directory exists there; anything else,
                    // including a path that no longer exists, is treated as a file.
                    bool isFolder = Directory.Exists(path);
                    LocalFileEntity driveFileEntity = BuildDesktopDriveFileEntity(path, isFolder);
                    entities.Add(driveFileEntity);
                }

                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
                throw ex;
            }
        }

        public DriveFileEntity MapSingle(string path)
        {
            bool isFolder = Directory.Exists(path);
            return BuildDesktopDriveFileEntity(path, isFolder);
        }

        private LocalFileEntity BuildDesktopDriveFileEntity(string path, bool isFolder)
        {
            LocalFileEntity desktopDriveFileEntity = new()
            {
                Id = path,
                Name = Path.GetFileName(path),
                Size = null,
                MimeType = null,
                IsFolder = isFolder,
                LastModifyingUsername = null,
                LastModifyingDatetime = null,
                Extension = Path.GetExtension(path).Replace(Strings.GetExtensionToStrip(), Strings.GetExtensionReplacement()),
                CreationDate = Directory.GetCreationTime(path).ToString(),
                ParentId = Directory.GetParent(path)!.FullName,
                IsShared = false
            };

            // Size and UTC last-write time are filled in only for files; folders keep them null.
            if (!isFolder)
            {
                FileInfo fileInfo = new FileInfo(path);
                desktopDriveFileEntity.Size = fileInfo.Length.ToString();
                desktopDriveFileEntity.LastModifyingDatetime = fileInfo.LastWriteTimeUtc.ToString();
            }
            
            return desktopDriveFileEntity;
        }
    }

    public class LocalFileEntity : DriveFileEntity { }
}
