/*
 * Builds a UserEntity by deserializing the response through the base class, then sets Login from
 * user.emailAddress and Provider to the Google provider name.
 */
using BrireBex.Core.Entity;

namespace GoogleDrive;

using BrireBex.Core.Mapper;
using System.Collections.Generic;
using System.Text.Json;

public class GoogleUserMapper : BrireBex.Core.Mapper.UserEntityMapper
{
    #region Attributes

    private const string ProviderName = "Google";

    #endregion

    public override UserEntity MapSingle(string result)
    {
        // The response is read as a list of JSON elements, and _Feed runs once per element's user
        // object, so the last element's email sets Login. A missing user or emailAddress throws
        // KeyNotFoundException.
        var dataMap = this.Serialize<List<JsonElement>>(result);
        var entity = this.Deserialize<UserEntity>(result);

        foreach (var data in dataMap)
        {
            var nameMap = new List<JsonElement>();
            nameMap.Add(data.GetProperty("user"));
            foreach (var name in nameMap)
            {
                this._Feed(entity, name);
            }
        }

        return entity;
    }

    private void _Feed(UserEntity entity, JsonElement name)
    {
        entity.Login = name.GetProperty("emailAddress").ToString();
        entity.Provider = BrireBex.Google.Constants.GoogleTokenConstants.Provider();
    }
}
