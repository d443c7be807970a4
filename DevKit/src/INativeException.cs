/*
 * A contract for objects that supply a text report through NativeReport.
 */
namespace DevKit
{
    public interface INativeException
    {
        string NativeReport { get; }
    }
}
