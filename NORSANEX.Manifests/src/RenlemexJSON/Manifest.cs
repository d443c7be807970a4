using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.RenlemexJSON
{
    /// <summary>
    /// The root of a Renlemex JSON schema.
    /// </summary>
    public class Manifest
    {
        [JsonPropertyName("title")]
        public string? Title { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("properties")]
        public Dictionary<string, Property>? Properties { get; set; }
    }
}
