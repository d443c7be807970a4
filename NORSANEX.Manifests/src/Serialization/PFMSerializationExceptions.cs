namespace NORSANEX.Manifests.Serialization
{
    /// <summary>
    /// Thrown when a manifest plist's root is not a dictionary.
    /// </summary>
    public class PFMDeserializationPlistNotDictionaryException : Exception
    {
        public PFMDeserializationPlistNotDictionaryException() : base("The root item of the manifest plist is not a dictionary.")
        {

        }
    }

    /// <summary>
    /// Thrown when a dictionary with a key that is not a string is written to a plist.
    /// </summary>
    public class PFMSerializationEncounteredPlistIncompatibleNonStringKey : Exception
    {
        public PFMSerializationEncounteredPlistIncompatibleNonStringKey() : base("A plist dictionary key must be a string.")
        {

        }
    }

    /// <summary>
    /// Thrown when a ulong is written to a plist.
    /// </summary>
    public class PFMSerializationEncounteredPlistIncompatibleULong : Exception
    {
        public PFMSerializationEncounteredPlistIncompatibleULong() : base("A plist cannot hold a ulong.")
        {

        }
    }

    /// <summary>
    /// Thrown when a decimal is written to a plist.
    /// </summary>
    public class PFMSerializationEncounteredPlistIncompatibleDecimal : Exception
    {
        public PFMSerializationEncounteredPlistIncompatibleDecimal() : base("A plist cannot hold a decimal.")
        {

        }
    }

    /// <summary>
    /// Thrown when a value of a type that a plist cannot hold is written to a plist.
    /// </summary>
    public class PFMSerializationTypeEncounteredNotPlistCompatible : Exception
    {
        public PFMSerializationTypeEncounteredNotPlistCompatible() : base("The value's type cannot be written to a plist.")
        {

        }
    }

    /// <summary>
    /// Thrown when a value of a type that JSON cannot hold is written to JSON.
    /// </summary>
    public class PFMSerializationTypeEncounteredNotJSONCompatible : Exception
    {
        public PFMSerializationTypeEncounteredNotJSONCompatible() : base("The value's type cannot be written to JSON.")
        {

        }
    }
}
