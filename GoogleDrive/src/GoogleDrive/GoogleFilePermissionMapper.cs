/*
 * Maps Drive permission JSON into GoogleFilePermission entities. MapSingle deserializes one
 * permission and refills its fields through _Feed, while MapMultiple walks an items array. Missing
 * properties become null instead of throwing. An item whose mapping throws is logged and left out,
 * while a missing items property aborts the whole call.
 */
using System.Collections.Generic;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using System.Text.Json;
using BrireBex.Core.Extension;
using Microsoft.Extensions.Logging;

namespace GoogleDrive;

public class GoogleFilePermissionMapper(ILogger<GoogleFilePermissionMapper> logger) : IFilePermissionEntityMapper<Google>
{
    public FilePermissionEntity MapSingle(string result)
    {
        var root = JsonDocument.Parse(result).RootElement;
        var response = JsonSerializer.Deserialize<GoogleFilePermission>(result);
        this._Feed(response, root);

        return response;
    }
    /// <summary>
    /// For example, three items where one is not a JSON object give two entities and one error log,
    /// since TryGetProperty throws InvalidOperationException on non-objects.
    /// </summary>
    public List<FilePermissionEntity> MapMultiple(string result)
    {
        try{
            var root = JsonDocument.Parse(result).RootElement;
        var documents = root.GetProperty("items");
        var re = new List<FilePermissionEntity>();
        foreach (var doc in new List<JsonElement>(documents.EnumerateArray()))
        {
        try{
            var response = new GoogleFilePermission
            {
                Id = doc.TryGetProperty("id", out var id) ? id.ToString() : null,
                Roles = doc.TryGetProperty("role", out var roles) ? roles.ToString() : null,
                Type = doc.TryGetProperty("type", out var type) ? type.ToString() : null,
                Kind = doc.TryGetProperty("kind", out var kind) ? kind.ToString() : null,
                Email = doc.TryGetProperty("emailAddress", out var emailAddress) ? emailAddress.ToString() : null
            };
            re.Add(response);
        }
        catch (Exception e)
        {
            logger.LogError(ErrorMessage.FilePermission.MappingError + e.Message.ToString());
        }
        }
        return re;
        }
        catch (Exception e){
            throw;
        }
     
    }

    /// <summary>
    /// Unlike MapMultiple, _Feed does not set Email, so MapSingle keeps whatever deserialization
    /// put there.
    /// </summary>
    private void _Feed(GoogleFilePermission entity, JsonElement datas)
    {
        entity.Id = datas.TryGetProperty("id", out var id) ? id.ToString() : null;
        entity.Roles = datas.TryGetProperty("role", out var roles) ? roles.ToString() : null;
        entity.Type = datas.TryGetProperty("type", out var type) ? type.ToString() : null;
        entity.Kind = datas.TryGetProperty("kind", out var kind) ? kind.ToString() : null;
    }
}
