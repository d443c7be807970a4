/*
 * Exception with a fixed message, thrown by GetKeyPrototypeBuilderForNameAndValue when a plist
 * value has an unsupported type.
 */
namespace NORSANEX.Manifests
{
    public class UnexpectedTypeException : Exception
    {
        private static readonly string DefaultMessage = "The value provided is of an unexpected type.";

        public UnexpectedTypeException() : base(DefaultMessage)
        {

        }
    }
}
