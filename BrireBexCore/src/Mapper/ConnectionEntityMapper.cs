/*
 * Turns a provider's JSON account reply into a ConnectionEntity in two steps: default
 * deserialization by C# property names, then the subclass's SpecificMap, which can store
 * provider-specific values through SetFields.
 */
using BrireBex.Core.Entity;
using System.Text.Json;


namespace BrireBex.Core.Mapper
{
    public abstract class ConnectionEntityMapper<T> : IConnectionMapper<T>
        where T : IDriveType
    {
        protected abstract void SpecificMap(string jsonContent, ConnectionEntity connectionEntity);

        public ConnectionEntity MapSingle(string jsonContent)
        {
            List<JsonElement> jsonElements = new List<JsonElement>();


            var jsonObject = JsonDocument.Parse(jsonContent).RootElement;

            jsonElements.Add(jsonObject);

            ConnectionEntity builder = JsonSerializer.Deserialize<ConnectionEntity>(jsonContent);
            // Runs after deserialization, so any values it sets override those the default pass
            // found.
            SpecificMap(jsonContent, builder);

            return builder;
        }

        protected void SetFields(ConnectionEntity connection, string data, string provider)
        {
            connection.Login = data;
            connection.Provider = provider;
        }
    }
}
