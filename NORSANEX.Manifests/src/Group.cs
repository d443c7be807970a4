using System.Collections.Immutable;

namespace NORSANEX.Manifests;

/// <summary>
/// A titled group of a manifest's settings.
/// </summary>
public class Group(string title, ImmutableList<KeySchema> keySchemas)
{
    public string Title { get; } = title;
    public ImmutableList<KeySchema> KeySchemas { get; } = keySchemas;
}
