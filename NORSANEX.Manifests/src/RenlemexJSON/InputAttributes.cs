/*
 * Maps the JSON property "placeholder" to Placeholder for System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.RenlemexJSON
{
    public class InputAttributes
    {
        [JsonPropertyName("placeholder")]
        public string Placeholder { get; set; }
    }
}
