/*
 * Exception with a fixed message, thrown when a property list's root object is not a dictionary.
 */
namespace NORSANEX.Manifests
{
    public class PlistRootIsNotDictionaryException : Exception
    {
        private static readonly string DefaultMessage = "The root item of the plist is not a dictionary.";

        public PlistRootIsNotDictionaryException() : base(DefaultMessage)
        {

        }
    }
}
