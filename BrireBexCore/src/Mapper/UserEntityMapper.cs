/*
 * Base for provider user mappers. Subclasses implement MapSingle and may use Serialize, which
 * parses content and returns its root element in a one-item list, or Deserialize, which is a
 * direct JsonSerializer call.
 */
using BrireBex.Core.Entity;
using System.Text.Json;


namespace BrireBex.Core.Mapper
{
    public abstract class UserEntityMapper : IUserEntityMapper
    {
        public abstract UserEntity MapSingle(string jsonContent);

        public List<JsonElement> Serialize<T>(string content)
        {
            List<JsonElement> jsonElements = new List<JsonElement>();


            var jsonObject = JsonDocument.Parse(content).RootElement;

            jsonElements.Add(jsonObject);

            return jsonElements;
        }

        public T Deserialize<T>(string content)
        {
            return JsonSerializer.Deserialize<T>(content);
        }
    }
}
