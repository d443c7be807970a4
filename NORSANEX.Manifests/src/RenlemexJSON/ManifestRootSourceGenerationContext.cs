#pragma warning disable 1591

namespace NORSANEX.Manifests.RenlemexJSON;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;


[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(global::NORSANEX.Manifests.RenlemexJSON.Manifest))]
public partial class ManifestRootSourceGenerationContext : JsonSerializerContext
{
}
