using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Utils;
using Microsoft.Extensions.Logging;
using Resources;
using WebDAVClient.Model;

namespace App.Caching
{
    public class DriveFileMapper
    {
        private readonly ILogger<DriveFileMapper> _logger;

        public DriveFileMapper(ILogger<DriveFileMapper> logger)
        {
            _logger = logger;
        }

        protected virtual DriveFileWithPermissions CreateFileEntity()
        {
            return new DriveFileWithPermissions();
        }

        /// <summary>
        /// Maps a remote entry to a file record; a null entry yields null.
        /// </summary>
        public virtual DriveFileWithPermissions MapFile(Item entity)
        {
            if (entity == null) return null;

            var result = CreateFileEntity();
            result.Id = entity.Href;
            result.Name = entity.DisplayName;
            result.LastModifyingDatetime = entity.LastModified?.ToString();
            result.IsFolder = entity.IsCollection;
            result.CreationDate = entity.CreationDate?.ToString();
            // When no MIME type is given, a fixed folder or file default is picked from the folder
            // flag.
            result.MimeType = entity.ContentType ?? (entity.IsCollection ? StringTable.GetString20() : StringTable.GetStringAlt19());
            result.Size = (entity.ContentLength.ToString()) ?? StringTable.GetStringAlt09();

            if (result.Id != null)
            {
                // ParentId keeps the Id up to its last separator; an Id without the
                // separator has no parent path and gets null.
                var separatorIndex = result.Id.LastIndexOf(StringTable.GetStringAlt01());
                result.ParentId = separatorIndex >= 0 ? result.Id.Remove(separatorIndex) : null;
                // The extension is the text after the last dot of the file's own name, lower-cased;
                // a name without a dot has none.
                var fileName = result.Id[(separatorIndex + 1)..].ToLower();
                result.Extension = fileName.Contains(StringTable.GetStringAlt21()) ? fileName.Split(StringTable.GetStringAlt21()).Last() : null;
            }

            // Folders get no extension even when their name contains a dot.
            if (result.IsFolder)
            {
                result.Extension = null;
            }

            return result;
        }
    }
}
