/*
 * Maps JSON text to a UserEntity and offers generic helpers for JSON elements and typed
 * deserialization.
 */
using System.Text.Json;
using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper;

public interface IUserEntityMapper
{
    public UserEntity MapSingle(string jsonContent);
    public List<JsonElement> Serialize<T>(string content);
    public T Deserialize<T>(string content);
}
