/*
 * Adds the values that only a manifest's root carries to the shared texts, OS support and subkeys
 * of KeySchemaBase.
 */
using System.Collections.Immutable;

namespace NORSANEX.Manifests;

/// <summary>
/// A preference manifest: the root of a KeySchema tree, with what only the root carries.
/// </summary>
public class Manifest : KeySchemaBase
{
    public enum Categories
    {
        Root,
        System,
        Application,
    }

    public string? Domain { get; set; }
    public string? PayloadFileDataSubkeyName { get; set; }
    public string? PayloadFileNameSubkeyName { get; set; }
    public double? Version { get; set; }
    public Uri? AppUri { get; set; }
    public Categories? Category { get; set; }
    public bool? FileBasedPayload { get; set; }
    public bool? IconIsTemplate { get; set; }
    public bool? Interpreted { get; set; }
    /// <summary>
    /// Holds the icon's raw bytes.
    /// </summary>
    public ImmutableArray<byte>? Icon { get; set; }
    public DateTime? LastModification { get; set; }
    public ImmutableArray<string>? ParticipatingBundleIDs { get; set; }
    public uint? SortPriority { get; set; }
    /// <summary>
    /// Each Group holds a title and its own list of KeySchemas.
    /// </summary>
    public ImmutableArray<Group>? Groups { get; set; }
}
