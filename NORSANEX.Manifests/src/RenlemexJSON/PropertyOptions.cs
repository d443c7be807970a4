using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.RenlemexJSON
{
    /// <summary>
    /// A property's editor options: titles for its enum values and its input's attributes.
    /// </summary>
    public class PropertyOptions
    {
        [JsonPropertyName("enum_titles")]
        public List<object>? EnumTitles { get; set; }

        [JsonPropertyName("inputAttributes")]
        public InputAttributes? InputAttributes { get; set; }
    }
}
