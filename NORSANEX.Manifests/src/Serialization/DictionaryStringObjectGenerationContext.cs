using System.Text.Json.Serialization;

namespace NORSANEX.Manifests.Serialization;

/// <summary>
/// JSON metadata for what PFMSerialization hands to the JSON writer: sorted dictionaries, lists
/// and the primitives a manifest holds.
/// </summary>
[JsonSerializable(typeof(SortedDictionary<string, object?>))]
[JsonSerializable(typeof(List<object?>))]
[JsonSerializable(typeof(string))]
[JsonSerializable(typeof(bool))]
[JsonSerializable(typeof(int))]
[JsonSerializable(typeof(long))]
[JsonSerializable(typeof(uint))]
[JsonSerializable(typeof(ulong))]
[JsonSerializable(typeof(float))]
[JsonSerializable(typeof(double))]
internal partial class DictionaryStringObjectGenerationContext : JsonSerializerContext
{
}
