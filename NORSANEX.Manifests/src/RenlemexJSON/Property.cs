/*
 * Describes one node of a Renlemex JSON schema as System.Text.Json reads it. A node holds child
 * nodes through anyOf, properties and items, so one deserialization from Manifest.Properties reads
 * the whole schema tree.
 */
using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.RenlemexJSON
{
    /// <summary>
    /// One property of a Renlemex JSON schema; values of any JSON kind are read as JsonElement.
    /// </summary>
    public class Property
    {
        [JsonPropertyName("type")]
        public string? Type { get; set; }

        [JsonPropertyName("title")]
        public string? Title { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("pattern")]
        public string? Pattern { get; set; }

        /// <summary>
        /// Each alternative is a full Property, so alternatives can nest their own anyOf,
        /// properties or items.
        /// </summary>
        [JsonPropertyName("anyOf")]
        public List<Property>? AnyOf { get; set; }

        [JsonPropertyName("properties")]
        public Dictionary<string, Property>? Properties { get; set; }

        /// <summary>
        /// Declared as object because a default may be a string, number, boolean, array or object.
        /// </summary>
        [JsonPropertyName("default")]
        public object? Default { get; set; }

        [JsonPropertyName("minimum")]
        public object? Minimum { get; set; }

        [JsonPropertyName("maximum")]
        public object? Maximum { get; set; }

        [JsonPropertyName("enum")]
        public List<object>? Enum { get; set; }

        /// <summary>
        /// The length and item limits are nullable ints, so an absent key stays null rather than
        /// zero.
        /// </summary>
        [JsonPropertyName("minLength")]
        public int? MinLength { get; set; }

        [JsonPropertyName("maxLength")]
        public int? MaxLength { get; set; }

        [JsonPropertyName("minItems")]
        public int? MinItems { get; set; }

        [JsonPropertyName("maxItems")]
        public int? MaxItems { get; set; }

        [JsonPropertyName("items")]
        public Property? Items { get; set; }

        [JsonPropertyName("links")]
        public List<Link>? Links { get; set; }

        [JsonPropertyName("options")]
        public PropertyOptions? Options { get; set; }
    }
}
