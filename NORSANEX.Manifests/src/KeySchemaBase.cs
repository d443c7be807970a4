using System.Collections.Immutable;

namespace NORSANEX.Manifests;

/// <summary>
/// What a manifest and each of its settings have in common: their texts, their OS support and
/// their subkeys, and the keys that were read but not modelled.
/// </summary>
public abstract class KeySchemaBase
{
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? Comment { get; set; }
    public string? Note { get; set; }
    public Uri? DocumentationUri { get; set; }
    public SupportedOSes? SupportedOSes { get; set; }
    public ImmutableList<KeySchema>? Subkeys { get; set; }
    public ImmutableDictionary<string, object?>? UnprocessedManifestKeys { get; set; }

    public void AddSubkey(KeySchema subkey)
    {
        Subkeys = (Subkeys ?? ImmutableList<KeySchema>.Empty).Add(subkey);
    }

    /// <summary>
    /// Removes every subkey with that name.
    /// </summary>
    public void RemoveSubkey(string name)
    {
        Subkeys = Subkeys?.RemoveAll(subkey => subkey.Name == name);
    }
}
