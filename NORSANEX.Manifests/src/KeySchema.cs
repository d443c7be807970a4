/*
 * Holds one manifest setting as settable, nullable properties. The texts, OS support and nested
 * subkeys come from KeySchemaBase, so settings can nest. Nothing here checks or derives a value.
 */
using System.Collections.Immutable;

namespace NORSANEX.Manifests;

/// <summary>
/// One setting of a manifest (a PFM subkey).
/// </summary>
public class KeySchema : KeySchemaBase
{
    /// <summary>
    /// These follow the plist value types.
    /// </summary>
    public enum DataTypes
    {
        Boolean,
        Integer,
        Real,
        String,
        Data,
        Date,
        Array,
        Dictionary,
    }

    /// <summary>
    /// This has the same members as Conditional.RequireStatuses, but it is a separate type.
    /// </summary>
    public enum RequirementType
    {
        Always,
        Push,
    }

    public string? Name { get; set; }
    public string? Format { get; set; }
    public string? ControlType { get; set; }
    public string? TypeAdapter { get; set; }
    public string? ValuePlaceholder { get; set; }
    public DataTypes? DataType { get; set; }
    public RequirementType? Requirement { get; set; }
    /// <summary>
    /// DefaultValue, RangeMin and RangeMax are typed object so they can hold a value of whatever
    /// DataType the setting has.
    /// </summary>
    public object? DefaultValue { get; set; }
    public object? RangeMin { get; set; }
    public object? RangeMax { get; set; }
    public ImmutableArray<object>? RangeList { get; set; }
    public ImmutableArray<object>? Suggestions { get; set; }
    public ImmutableDictionary<string, object>? PrettyRangeList { get; set; }
    public long? RepetitionMin { get; set; }
    public long? RepetitionMax { get; set; }
    public long? IndentationLevel { get; set; }
    public long? SortingIndex { get; set; }
    /// <summary>
    /// Each allowed signature is its own byte sequence.
    /// </summary>
    public ImmutableArray<ImmutableArray<byte>>? AllowedDataSignatures { get; set; }
    public ImmutableArray<string>? AllowedFileExtensions { get; set; }
    public ImmutableArray<string>? PayloadReference { get; set; }
    public bool? Ghost { get; set; }
    public bool? Sensitive { get; set; }
    public bool? UserEditable { get; set; }
    public bool? UserVisible { get; set; }
    public bool? WriteEmpty { get; set; }
    public IImmutableList<Conditional>? Conditionals { get; set; }
}
