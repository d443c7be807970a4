/*
 * Defines the internal Microsoft.CodeAnalysis.EmbeddedAttribute marker, which the C# compiler
 * recognizes so that types carrying it are not visible to other assemblies. It is sealed, excluded
 * from code coverage, and allowed on types, constructors, methods, properties, fields and events.
 */
namespace Microsoft.CodeAnalysis
{
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage (
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Struct |
        global::System.AttributeTargets.Enum |
        global::System.AttributeTargets.Constructor |
        global::System.AttributeTargets.Method |
        global::System.AttributeTargets.Property |
        global::System.AttributeTargets.Field |
        global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Interface |
        global::System.AttributeTargets.Delegate)]
    sealed class EmbeddedAttribute : global::System.Attribute { }
}
