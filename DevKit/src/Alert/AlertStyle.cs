/*
 * Severity levels an alert can take: info, warning or error.
 */
namespace DevKit.Alert
{
    public enum AlertStyle { Info, Warning, Error }
}
