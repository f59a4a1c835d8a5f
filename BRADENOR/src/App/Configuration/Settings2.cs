using System.Text.Json.Serialization;

namespace App.Configuration
{
    /// <summary>
    /// Deserialized from the config file. Absent properties keep their defaults, null for strings
    /// and the broker, 0 for numbers.
    /// </summary>
    public sealed class Settings2
    {
        /// <summary>Config file schema version.</summary>
        public const int SchemaVersion = 1;

        /// <summary>Schema version from the config file (version).</summary>
        [JsonPropertyName("version")]
        public int Version { get; set; }

        [JsonPropertyName("broker")]
        public BrokerOptions Broker { get; set; }

        [JsonPropertyName("topicRoot")]
        public string TopicRoot { get; set; }

        [JsonPropertyName("api")]
        public string Api { get; set; }
    }

    /// <summary>Broker address portion of the config file.</summary>
    public sealed class BrokerOptions
    {
        [JsonPropertyName("host")]
        public string Host { get; set; }

        [JsonPropertyName("port")]
        public int Port { get; set; }
    }
}
