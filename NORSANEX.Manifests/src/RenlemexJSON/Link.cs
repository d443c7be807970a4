using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.RenlemexJSON
{
    /// <summary>
    /// A link of a property; rel "Documentation" gives its documentation URL.
    /// </summary>
    public class Link
    {
        [JsonPropertyName("rel")]
        public string? Rel { get; set; }

        [JsonPropertyName("href")]
        public string? Href { get; set; }
    }
}
