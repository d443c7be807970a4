/*
 * Lets YamlDotNet build objects without reflection by answering each of its questions with an
 * explicit type comparison. Create and CreateArray construct instances, the Is methods classify
 * collection types, and GetKeyType and GetValueType say what each slot is read into. A type not
 * listed throws, so a new manifest type needs a line in Create. A new array type needs lines in
 * CreateArray, IsArray and GetValueType together.
 */
using System.Collections.Generic;


namespace NORSANEX.Manifests.Serialization.AppleYAML;

/// <summary>
/// Builds the manifest types and their collections for YamlDotNet without reflection. Untyped YAML
/// mappings and sequences, for example under default, come back as Dictionary&lt;object, object&gt;
/// and List&lt;object&gt;.
/// </summary>
public class StaticObjectFactory : YamlDotNet.Serialization.ObjectFactories.StaticObjectFactory
{
    public override object Create(Type type)
    {
        if (type == typeof(Manifest)) return new Manifest();
        if (type == typeof(Note)) return new Note();
        if (type == typeof(Payload)) return new Payload();
        if (type == typeof(PayloadKey)) return new PayloadKey();
        if (type == typeof(Range)) return new Range();
        if (type == typeof(Repetition)) return new Repetition();
        if (type == typeof(SharedIPad)) return new SharedIPad();
        if (type == typeof(SupportedOS)) return new SupportedOS();
        if (type == typeof(SupportedOSes)) return new SupportedOSes();
        if (type == typeof(UserEnrollment)) return new UserEnrollment();
        // Untyped mappings and sequences are built as these two types, so IsDictionary and IsList
        // must name exactly the same types.
        if (type == typeof(Dictionary<object, object>)) return new Dictionary<object, object>();
        if (type == typeof(List<object>)) return new List<object>();
        throw new ArgumentOutOfRangeException(nameof(type), "Unknown type: " + type);
    }

    public override Array CreateArray(Type type, int count)
    {
        if (type == typeof(PayloadKey[])) return new PayloadKey[count];
        if (type == typeof(Note[])) return new Note[count];
        if (type == typeof(object[])) return new object[count];
        if (type == typeof(string[])) return new string[count];
        throw new ArgumentOutOfRangeException(nameof(type), "Unknown array type: " + type);
    }

    public override bool IsDictionary(Type type) => type == typeof(Dictionary<object, object>);

    public override bool IsArray(Type type) => type == typeof(PayloadKey[]) || type == typeof(Note[]) || type == typeof(object[]) || type == typeof(string[]);

    public override bool IsList(Type type) => type == typeof(List<object>);

    /// <summary>
    /// Every dictionary it recognises is keyed by object, so keys are never narrowed to another
    /// type.
    /// </summary>
    public override Type GetKeyType(Type type) => typeof(object);

    public override Type GetValueType(Type type)
    {
        if (type == typeof(PayloadKey[])) return typeof(PayloadKey);
        if (type == typeof(Note[])) return typeof(Note);
        if (type == typeof(string[])) return typeof(string);
        // object[] and any unlisted type fall through to object.
        return typeof(object);
    }

    /// <summary>
    /// These callback hooks do nothing, so no manifest type gets serialization callbacks through
    /// this factory.
    /// </summary>
    public override void ExecuteOnDeserializing(object value) { }

    public override void ExecuteOnDeserialized(object value) { }

    public override void ExecuteOnSerializing(object value) { }

    public override void ExecuteOnSerialized(object value) { }
}
