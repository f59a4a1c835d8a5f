/*
 * Fills a ConnectionEntity from a JSON response by reading user.emailAddress and passing it, with
 * the Google provider name, to the base SetFields.
 */
namespace GoogleDrive;

using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using System.Text.Json;

/// <summary>
/// Google connection map
/// <inheritdoc />
/// </summary>
public class GoogleConnectionMapper : BrireBex.Core.Mapper.ConnectionEntityMapper<Google>
{
    /// <summary>
    /// The single-item lists only wrap the root and its user object, so each loop runs once. A
    /// missing user or emailAddress throws KeyNotFoundException.
    /// </summary>
    protected override void SpecificMap(string result, ConnectionEntity connectionEntity)
    {
        var dataMap = new List<JsonElement>();
        var root = JsonDocument.Parse(result).RootElement;
        dataMap.Add(root);
        foreach (var data in dataMap)
        {
            var nameMap = new List<JsonElement>();
            nameMap.Add(data.GetProperty("user"));
            foreach (var name in nameMap)
            {
                this.SetFields(
                    connectionEntity,
                    name.GetProperty("emailAddress").ToString(),
                    BrireBex.Google.Constants.GoogleTokenConstants.Provider()
                );
            }
        }
    }
}
