/*
 * Turns JSON response bodies into the core connection, file, drive, site, permission and user
 * entities. Each mapper parses the text with JsonDocument, several also deserialize it into the
 * entity type, and then they copy selected properties whose keys come from StringTable. A missing
 * optional property usually becomes null, but GetProperty on a present parent throws when its
 * required child is absent. List mappers read one array property from the root and map each
 * element. The permission list mapper logs and skips an element whose mapping throws, while the
 * file list mapper lets any exception reach the caller.
 */
namespace DriveSpaceAccess;

using App.Resources;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text.Json;

public class ConnectionMapper : ConnectionEntityMapper<Auth.IOneDriveDriveType>
{
    /// <summary>
    /// Reads one root property and hands its text, with a fixed table string, to the base
    /// SetFields; if that property is absent, GetProperty throws KeyNotFoundException.
    /// </summary>
    protected override void SpecificMap(string jsonString, ConnectionEntity conn)
    {
        JsonElement root = JsonDocument.Parse(jsonString).RootElement;

        SetFields(conn, root.GetProperty(StringTable.GetString45()).ToString(), StringTable.GetString8());
    }
}

public class DriveFileMapper : IDriveFileEntityMapper<Auth.IOneDriveDriveType>
{
    private readonly ILogger<DriveFileMapper> _logger;

    public DriveFileMapper(ILogger<DriveFileMapper> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Deserialization fills whatever properties match DriveFile members, then FillFields sets or
    /// overrides the rest from the same parsed root.
    /// </summary>
    public DriveFileEntity? MapSingle(string jsonString)
    {
        JsonElement root = JsonDocument.Parse(jsonString).RootElement;
        DriveFile? driveItem = JsonSerializer.Deserialize<DriveFile>(jsonString);

        FillFields(driveItem, root);

        return driveItem;
    }

    /// <summary>
    /// For each element of the array a new DriveFile is created, and FillFields reads that
    /// element's properties into it; a missing array property throws and is rethrown unchanged.
    /// </summary>
    public List<DriveFileEntity> MapMultiple(string jsonString)
    {
        try
        {
            JsonElement root = JsonDocument.Parse(jsonString).RootElement;

            JsonElement values = root.GetProperty(StringTable.GetString46());

            List<DriveFileEntity> driveFileEntities = new List<DriveFileEntity>();

            foreach (JsonElement fileElement in new List<JsonElement>(values.EnumerateArray()))
            {
                DriveFile? driveItem = JsonSerializer.Deserialize<DriveFile>(jsonString);

                FillFields(driveItem, fileElement);

                driveFileEntities.Add(driveItem);
            }

            return driveFileEntities;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The ??= assignments keep a value already set by deserialization and only fill gaps, whereas
    /// the plain assignments below always overwrite, so a property missing there resets the field
    /// to null.
    /// </summary>
    private void FillFields(DriveFile driveItem, JsonElement fileElement)
    {
        driveItem.Name ??= fileElement.TryGetProperty(StringTable.GetString47(), out var nameValue) ? nameValue.ToString() : null;

        // Prefers the id nested under the GetString48 object and falls back to the element's own
        // id; if that object exists without an id, GetProperty throws instead of falling back.
        driveItem.RemoteItemId ??= fileElement.TryGetProperty(StringTable.GetString48(), out var shReValue)
            ? shReValue.GetProperty(StringTable.GetString49()).ToString()
            : fileElement.TryGetProperty(StringTable.GetString49(), out var idValue1) ? idValue1.ToString() : null;

        // Both outer levels are optional and give null when absent, but once both exist the
        // innermost key must be present or GetProperty throws.
        driveItem.ParentReferenceDriveId ??= !fileElement.TryGetProperty(StringTable.GetString48(), out var paReValue)
            ? null
            : !paReValue.TryGetProperty(StringTable.GetString50(), out var drIdValue)
                ? null
                : drIdValue.GetProperty(StringTable.GetString51()).ToString();

        driveItem.Id = fileElement.TryGetProperty(StringTable.GetString49(), out var idValue) ? idValue.ToString() : null;
        // Only the presence of the property matters, not its value; IsShared below follows the
        // same rule.
        driveItem.IsFolder = fileElement.TryGetProperty(StringTable.GetString52(), out var folderValue);

        driveItem.MimeType = !fileElement.TryGetProperty(StringTable.GetString53(), out var fiValue) ? null : fiValue.GetProperty(StringTable.GetString54()).ToString();

        driveItem.LastModifyingDatetime = fileElement.TryGetProperty(StringTable.GetString55(), out var lastModValue) ? lastModValue.ToString() : null;

        // LastModifyingUsername and CreatedByMail read the same two-step path under different
        // parents, and both inner keys are required once the parent exists.
        driveItem.LastModifyingUsername = !fileElement.TryGetProperty(StringTable.GetString56(), out var lu)
            ? null : lu.GetProperty(StringTable.GetString57()).GetProperty(StringTable.GetString58()).ToString();

        driveItem.CreatedByMail = !fileElement.TryGetProperty(StringTable.GetString59(), out var cb)
            ? null : cb.GetProperty(StringTable.GetString57()).GetProperty(StringTable.GetString58()).ToString();

        driveItem.CreationDate = fileElement.TryGetProperty(StringTable.GetString60(), out var creValue) ? creValue.ToString() : null;

        driveItem.ParentId = fileElement.TryGetProperty(StringTable.GetString50(), out var pValue) ? pValue.GetProperty(StringTable.GetString49()).ToString() : null;

        driveItem.Size = fileElement.TryGetProperty(StringTable.GetString61(), out var sizeValue) ? sizeValue.ToString() : null;

        driveItem.IsShared = fileElement.TryGetProperty(StringTable.GetString62(), out var shValue);

        // Here only the first nested step is required; a missing innermost key yields null rather
        // than an exception.
        driveItem.OwnerMail = !fileElement.TryGetProperty(StringTable.GetString59(), out var own) ? null :
            own.GetProperty(StringTable.GetString57()).TryGetProperty(StringTable.GetString63(), out var shCValue) ? shCValue.ToString() : null;

        // Example: Name "report.final.pdf" gives last dot index 12 and Extension "pdf"; "README"
        // gives -1 and null; "archive." gives an empty string; a null Name gives null.
        int? extIndex = driveItem.Name?.LastIndexOf('.');
        driveItem.Extension = extIndex is not null and not -1 ? driveItem.Name[(extIndex.Value + 1)..] : null;
    }
}

public class DriveSpaceSiteMapper
{
    /// <summary>
    /// SiteId and SiteName are copied from the given site, so a null site leaves both null; every
    /// other field is optional and null when absent.
    /// </summary>
    public DriveSpaceEntity MapDriveSpace(JsonElement driveElement, DriveSiteEntity? site)
    {
        return new DriveSpaceEntity
        {
            Id = driveElement.TryGetProperty(StringTable.GetString49(), out var idValue) ? idValue.ToString() : null,
            Name = driveElement.TryGetProperty(StringTable.GetString47(), out var idValue2) ? idValue2.ToString() : null,
            DriveType = driveElement.TryGetProperty(StringTable.GetString64(), out var typeValue) ? typeValue.ToString() : null,
            WebUrl = driveElement.TryGetProperty(StringTable.GetString65(), out var urlValue) ? urlValue.ToString() : null,
            SiteId = site?.Id,
            SiteName = site?.Name
        };
    }

    /// <summary>
    /// Name prefers the GetString58 key and falls back to the same key MapDriveSpace reads for
    /// Name.
    /// </summary>
    public DriveSiteEntity MapDriveSite(JsonElement siteElement)
    {
        return new DriveSiteEntity
        {
            Id = siteElement.TryGetProperty(StringTable.GetString49(), out var idValue) ? idValue.ToString() : null,
            Name = siteElement.TryGetProperty(StringTable.GetString58(), out var idValue2) ? idValue2.ToString() : siteElement.TryGetProperty(StringTable.GetString47(), out var idValue1) ? idValue1.ToString() : null,
            WebUrl = siteElement.TryGetProperty(StringTable.GetString65(), out var urlValue) ? urlValue.ToString() : null
        };
    }
}

public class FilePermissionMapper : IFilePermissionEntityMapper<Auth.IOneDriveDriveType>
{
    private readonly ILogger<FilePermissionMapper> _logger;

    public FilePermissionMapper(ILogger<FilePermissionMapper> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// After deserialization, FillFields overwrites Id, Roles and Email from the root.
    /// </summary>
    public FilePermissionEntity? MapSingle(string jsonString)
    {
        JsonElement root = JsonDocument.Parse(jsonString).RootElement;
        FilePermission? filePermission = JsonSerializer.Deserialize<FilePermission>(jsonString);

        FillFields(filePermission, root);

        return filePermission;
    }

    public List<FilePermissionEntity> MapMultiple(string jsonString)
    {
        try
        {
            JsonElement root = JsonDocument.Parse(jsonString).RootElement;

            JsonElement values = root.GetProperty(StringTable.GetString46());

            List<FilePermissionEntity> filePermissionEntities = new List<FilePermissionEntity>();

            foreach (JsonElement filePermissionJson in new List<JsonElement>(values.EnumerateArray()))
            {
                // The per-element try means one malformed permission is logged with its exception
                // message and left out, while the rest still map.
                try
                {
                    FilePermission filePermission = new FilePermission
                    {
                        Id = filePermissionJson.TryGetProperty(StringTable.GetString49(), out var idValue) ? idValue.ToString() : null,
                        Roles = filePermissionJson.TryGetProperty(StringTable.GetString66(), out var roleValue) ? roleValue[0].ToString() : null,
                        Email = filePermissionJson.TryGetProperty(StringTable.GetString67(), out var grantedTo)
                            ? roleValue[0].ToString() == StringTable.GetString68()
                                ? grantedTo.GetProperty(StringTable.GetString57()).GetProperty(StringTable.GetString63()).ToString()
                                : grantedTo.GetProperty(StringTable.GetString69()).GetProperty(StringTable.GetString63()).ToString()
                            : null
                    };

                    // When the first attempt gives no Email, the permission is rebuilt from a
                    // second granted property, and both branches of the role test read the
                    // GetString63 key directly on that object.
                    if (filePermission.Email == null)
                        filePermission = new FilePermission
                        {
                            Id = filePermissionJson.TryGetProperty(StringTable.GetString49(), out var idValue1) ? idValue1.ToString() : null,
                            Roles = filePermissionJson.TryGetProperty(StringTable.GetString66(), out var roleValue1) ? roleValue1[0].ToString() : null,
                            Email = filePermissionJson.TryGetProperty(StringTable.GetString70(), out var grantedTo2)
                                ? roleValue1[0].ToString() == StringTable.GetString68()
                                    ? grantedTo2.GetProperty(StringTable.GetString63()).ToString()
                                    : grantedTo2.GetProperty(StringTable.GetString63()).ToString()
                                : null
                        };

                    filePermissionEntities.Add(filePermission);
                }
                catch (Exception e)
                {
                    _logger.LogError(StringTable.GetString71() + e.Message.ToString());
                }
            }

            return filePermissionEntities;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Email first comes from the first entry of an array property; only when that is null and the
    /// single role equals GetString68 does it fall back to the object that MapMultiple reads first.
    /// </summary>
    private void FillFields(FilePermission filePermission, JsonElement root)
    {
        filePermission.Id = root.TryGetProperty(StringTable.GetString49(), out var idValue) ? idValue.ToString() : null;
        filePermission.Roles = root.TryGetProperty(StringTable.GetString66(), out var roleValue) ? roleValue[0].ToString() : null;

        filePermission.Email = root.TryGetProperty(StringTable.GetString72(), out var grantedToV2) ? grantedToV2[0].GetProperty(StringTable.GetString57()).GetProperty(StringTable.GetString63()).ToString() : null;

        if (filePermission.Email == null && filePermission.Roles == StringTable.GetString68())
            filePermission.Email = root.TryGetProperty(StringTable.GetString67(), out var grantedTo)
                ? grantedTo.GetProperty(StringTable.GetString57()).GetProperty(StringTable.GetString63()).ToString() : null;
    }
}

public class UserMapper : UserEntityMapper
{
    /// <summary>
    /// Deserialize is the base-class helper; FillFields then sets Login from a required root
    /// property and stamps Provider with a fixed table string.
    /// </summary>
    public override UserEntity MapSingle(string jsonString)
    {
        JsonElement root = JsonDocument.Parse(jsonString).RootElement;

        UserEntity user = Deserialize<UserEntity>(jsonString);

        FillFields(user, root);

        return user;
    }

    private void FillFields(UserEntity user, JsonElement root)
    {
        user.Login = root.GetProperty(StringTable.GetString45()).ToString();
        user.Provider = StringTable.GetString73();
    }
}

/// <summary>
/// Adds CreatedByMail to the core file entity so that FillFields has somewhere to store the
/// creator's address.
/// </summary>
public class DriveFile : DriveFileEntity
{
    private string _createdByMail;

    public string CreatedByMail
    {
        get => _createdByMail;
        set => _createdByMail = value;
    }
}

/// <summary>
/// The concrete type the permission mapper creates and deserializes into; it adds no members of its
/// own.
/// </summary>
public class FilePermission : FilePermissionEntity
{
}
