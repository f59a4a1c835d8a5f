/*
 * Turns Drive JSON responses into DriveFileEntity objects. MapSingle deserializes one file object
 * into GoogleDriveFile, then fills its fields from the raw JSON through _Feed, accepting either a
 * title or a name property. MapMultiple reads a list shaped as an items array, drops trashed
 * entries and entries that throw while being read, and builds each GoogleDriveFile directly from
 * JSON properties. DriveFileCollection only holds an array of files.
 */
using BrireBex.Core.Entity;

namespace GoogleDrive;

using System.Collections.Generic;
using System.Linq;
using BrireBex.Core.Mapper;
using System.Text.Json;
using BrireBex.Core.Extension;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

public class GoogleDriveFileMapper(ILogger<GoogleDriveFileMapper> logger) : IDriveFileEntityMapper<Google>
{
    /// <summary>
    /// Parses the text twice: once into a JsonDocument for _Feed, and once through JsonSerializer.
    /// Malformed JSON throws from Parse before deserialization runs.
    /// </summary>
    public DriveFileEntity MapSingle(string result)
    {
        var root = JsonDocument.Parse(result).RootElement;
        var response = JsonSerializer.Deserialize<GoogleDriveFile>(result);
        this._Feed(response, root);

        return response;
    }

    /// <summary>
    /// Expects an object with an items array. A missing items property throws KeyNotFoundException,
    /// which the outer catch rethrows. An empty array yields an empty list.
    /// </summary>
    public List<DriveFileEntity> MapMultiple(string result)
    {
        try
        {
            var root = JsonDocument.Parse(result).RootElement;
            var documents = root.GetProperty("items");
            var re = new List<DriveFileEntity>();
            foreach (var doc in new List<JsonElement>(documents.EnumerateArray()))
            {
                // labels.trashed is read outside the inner try, so an item without it aborts the
                // whole mapping instead of being skipped.
                var trash = doc.GetProperty("labels");
                trash = trash.GetProperty("trashed");
                if (trash.GetBoolean() == false)
                {
                    // An item missing id, mimeType, modifiedDate, createdDate or owners, or with
                    // an empty owners array, throws here and is left out of the result.
                    try
                    {
                        // Name prefers name and falls back to title. IsFolder is true when
                        // mimeType contains folder, as in application/vnd.google-apps.folder.
                        // ParentId is the first parent's id, or null when there is none. IsShared
                        // is true only when shared is true and userPermission.role contains
                        // writer, so a reader share gives false.
                        var response = new GoogleDriveFile
                        {
                            Id = (doc.GetProperty("id")).ToString(),
                            Name = doc.TryGetProperty("name", out var name) ? name.ToString() : (doc.GetProperty("title")).ToString(),
                            Size = doc.TryGetProperty("fileSize", out var fileSize) ? fileSize.ToString() : null,
                            MimeType = (doc.GetProperty("mimeType")).ToString(),
                            IsFolder = (doc.GetProperty("mimeType")).ToString().Contains("folder"),
                            LastModifyingUsername = doc.TryGetProperty("lastModifyingUserName", out var lastModifyingUserName) ? lastModifyingUserName.ToString() : null,
                            LastModifyingDatetime = (doc.GetProperty("modifiedDate")).ToString(),
                            Extension = doc.TryGetProperty("fileExtension", out var fileExtension) ? fileExtension.ToString() : null,
                            CreationDate = (doc.GetProperty("createdDate")).ToString(),
                            ParentId = doc.TryGetProperty("parents", out var parents) && parents.GetArrayLength() > 0
                                ? (parents[0]).GetProperty("id").ToString()
                                : null,
                            IsShared = doc.TryGetProperty("shared", out var shared) && shared.GetBoolean()
                                ? (doc.GetProperty("userPermission")).GetProperty("role").ToString().Contains("writer")
                                : false,
                            RemoteItemId = null,
                            ParentReferenceDriveId = null,
                            OwnerMail = (doc.GetProperty("owners")[0])
                                .GetProperty("emailAddress").ToString(),
                        };
                        re.Add(response);
                    }
                    catch (Exception ex)
                    {
                        // Skip items that can't be parsed
                    }
                }
            }

            return re;
        }
        catch (Exception e)
        {
            throw;
        }
    }

    /// <summary>
    /// Uses TryGetProperty, so absent properties give null or false instead of throwing. Name is
    /// kept if deserialization already set it; otherwise title is tried before name. Every other
    /// field is overwritten from the JSON on each call, replacing anything the serializer bound,
    /// with null when the property is absent.
    /// </summary>
    private void _Feed(GoogleDriveFile entity, JsonElement datas)
    {
        if (entity.Name == null)
        {
            entity.Name = datas.TryGetProperty("title", out var title)
                ? title.ToString()
                : null;
        }
        if (entity.Name == null)
        {
            entity.Name = datas.TryGetProperty("name", out var name)
                ? name.ToString()
                : null;
        }
        entity.Id = datas.TryGetProperty("id", out var id)
            ? id.ToString()
            : null;
        entity.Size = datas.TryGetProperty("fileSize", out var fileSize)
            ? fileSize.ToString()
            : null;
        entity.Extension = datas.TryGetProperty("fileExtension", out var fileExtension)
            ? fileExtension.ToString()
            : null;
        // The exportLinks object, if present, is stored as its raw JSON text in the description
        // field.
        entity.SetDescription(datas.TryGetProperty("exportLinks", out var exportLinks)
            ? exportLinks.ToString()
            : null);
        entity.IsFolder = datas.TryGetProperty("mimeType", out var mimeType)
            ? mimeType.ToString().Contains("folder")
            : false;
        entity.MimeType = datas.TryGetProperty("mimeType", out var mimeType2)
            ? mimeType2.ToString()
            : null;
        entity.LastModifyingDatetime = datas.TryGetProperty("modifiedDate", out var modifiedDate)
            ? modifiedDate.ToString()
            : null;
        entity.CreationDate = datas.TryGetProperty("createdDate", out var createdDate)
            ? createdDate.ToString()
            : null;
        // An empty parents array gives null. A parents value that is not an array, or a first
        // parent without an id, throws.
        entity.ParentId = datas.TryGetProperty("parents", out var parents) && parents.GetArrayLength() > 0
            ? parents[0].GetProperty("id").ToString()
            : null;
        // Cleared to null whatever deserialization set.
        entity.RemoteItemId = null;
        entity.ParentReferenceDriveId = null;
        // Only the first owner's emailAddress is read. An owners array that is empty, or whose
        // first entry lacks emailAddress, throws.
        entity.OwnerMail = datas.TryGetProperty("owners", out var owners)
            ? owners[0].GetProperty("emailAddress").ToString()
            : null;
    }
}

internal class DriveFileCollection
{
    private GoogleDriveFile[] _files;

    public GoogleDriveFile[] GetFiles()
    {
        return _files;
    }

    public void SetFiles(GoogleDriveFile[] value)
    {
        _files = value;
    }
}
