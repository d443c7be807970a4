using YamlDotNet.Serialization;


namespace NORSANEX.Manifests.Serialization.AppleYAML;

/// <summary>
/// Resolves a value to its own type when the static context knows that type, and to the declared
/// type otherwise.
/// </summary>
public class StaticTypeResolver : ITypeResolver
{
    private readonly StaticContext _context;

    public StaticTypeResolver(StaticContext context)
    {
        _context = context;
    }

    public Type Resolve(Type staticType, object? actualValue)
    {
        if (actualValue != null && _context.IsKnownType(actualValue.GetType()))
        {
            return actualValue.GetType();
        }
        return staticType;
    }
}
