using System.Linq;
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests.Serialization.AppleYAML;

public static class ValueTypeExtensions
{
    public static ValueType? FromYAMLValue(string? yamlValue)
    {
        // Only checked in Debug builds. In Release a null or empty value goes on to the lookup,
        // which matches no case and gives null.
        System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(yamlValue));

        return YAMLValueAttribute.GetEnumCaseForYAMLValue<ValueType>(yamlValue);
    }

    public static string? YAMLValue(this ValueType valueType)
    {
        return valueType.GetAttribute<YAMLValueAttribute>()?.YAMLValue;
    }
}

internal class YAMLValueAttribute : System.Attribute
{
    internal string? YAMLValue { get; private set; }

    internal YAMLValueAttribute(string value)
    {
        YAMLValue = value;
    }

    /// <summary>
    /// This is a linear search over the enum's cases for one whose YAMLValue attribute matches
    /// exactly. A case without the attribute never matches a non-null value. With no match it
    /// returns null.
    /// </summary>
    internal static TEnum? GetEnumCaseForYAMLValue<TEnum>(string? value) where TEnum : struct, System.Enum
    {
        var values = System.Enum.GetValues(typeof(TEnum)).OfType<TEnum>();

        foreach (var @case in values)
        {
            var caseAttrib = @case.GetAttribute<YAMLValueAttribute>();

            if (caseAttrib?.YAMLValue == value)
            {
                return @case;
            }
        }

        return null;
    }
}
