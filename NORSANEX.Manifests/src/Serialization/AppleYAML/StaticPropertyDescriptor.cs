/*
 * Adapts one member to YamlDotNet's IPropertyDescriptor without reflection. The constructor fixes
 * the name, type and flags, and Read and Write reach the value through the accessor by the
 * member's name. TypeOverride, Order and ScalarStyle stay settable after construction.
 */
using YamlDotNet.Core;
using YamlDotNet.Serialization;


namespace NORSANEX.Manifests.Serialization.AppleYAML;

/// <summary>
/// Describes one member to YamlDotNet, reading and writing it through the type's accessor and
/// answering attribute lookups from the fixed list it was given.
/// </summary>
public class StaticPropertyDescriptor : IPropertyDescriptor
{
    private readonly ITypeResolver _typeResolver;
    private readonly IObjectAccessor _accessor;
    private readonly Attribute[] _attributes;

    public StaticPropertyDescriptor(ITypeResolver typeResolver, IObjectAccessor accessor, string name, bool canWrite, Type type, Attribute[] attributes, bool allowNulls, bool required, Type? converterType)
    {
        _typeResolver = typeResolver;
        _accessor = accessor;
        _attributes = attributes;
        Name = name;
        CanWrite = canWrite;
        Type = type;
        AllowNulls = allowNulls;
        Required = required;
        ConverterType = converterType;
    }

    public string Name { get; }
    public bool AllowNulls { get; }
    public bool CanWrite { get; }
    public Type Type { get; }
    public Type? TypeOverride { get; set; }
    public int Order { get; set; }
    public ScalarStyle ScalarStyle { get; set; }
    public bool Required { get; }
    public Type? ConverterType { get; }

    /// <summary>
    /// Returns the first attribute of the given type from the given list, or null.
    /// </summary>
    public T? GetCustomAttribute<T>() where T : Attribute => _attributes.OfType<T>().FirstOrDefault();

    public IObjectDescriptor Read(object target)
    {
        var value = _accessor.Read(Name, target);
        // A set TypeOverride wins over the resolver; with StaticTypeResolver, a null value
        // resolves to the declared Type.
        return new ObjectDescriptor(value, TypeOverride ?? _typeResolver.Resolve(Type, value), Type, ScalarStyle);
    }

    public void Write(object target, object? value) => _accessor.Set(Name, target, value);
}
