using System;

namespace NORSANEX.Manifests {
    public static class ObjectExtensions {

        /// <summary>
        /// Attempts to convert an object to an `Int64`.
        /// </summary>
        /// <remarks>
        /// If `trialObject` is not of an integral or Boolean type, or cannot be converted to an `Int64`
        /// value without loss, this method returns false.
        /// </remarks>
        /// <param name="trialObject">The object to try to convert to an `Int64`.</param>
        /// <param name="integer">The converted integer value of the object if this function returns `true`, or 0 if not.</param>
        /// <returns>`true` if `trialObject` can be converted to an `Int64` without loss of data, or `false` otherwise.</returns>
        public static bool TryGetInt64(this object? trialObject, out long integer) {
            if (trialObject == null) {
                integer = 0;
                return false;
            }

            // Boxed nullables unwrap to their underlying value, but the unwrap keeps Nullable<T>
            // types handled either way.
            var type = trialObject.GetType();
            var typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
            switch (typeCode) {
            // Char and Boolean are accepted as integral; for example, true gives 1 and 'A' gives
            // 65.
            case TypeCode.Boolean:
            case TypeCode.Char:
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
                // UInt64 values above long.MaxValue throw OverflowException here, which is turned
                // into a false result.
                try {
                    integer = Convert.ToInt64(trialObject);
                    return true;
                } catch {
                    break;
                }
            default:
                break;
            }

            integer = 0;
            return false;
        }

        /// <summary>
        /// Returns the `AbsoluteUri` of the URI.
        /// </summary>
        /// <remarks>
        /// This is different from the standard `AbsoluteUri` implementation in that it does
        /// not add a "/" that the original string does not end with. This is required for matching existing hashes and naming in the
        /// Manifest Operations library.
        /// </remarks>
        public static string AbsoluteUriWithoutAddingSlash(this Uri subjectUri) {
            var absoluteUri = subjectUri.AbsoluteUri;

            if (absoluteUri.EndsWith("/") && !subjectUri.OriginalString.EndsWith("/")) {
                return absoluteUri.Substring(0, absoluteUri.Length - 1);
            }

            return absoluteUri;
        }

        /// <summary>
        /// The uniform type identifier of a file extension, or null. See <see cref="UTIHelper.GetUTI"/>.
        /// </summary>
        public static string? GetUTI(this string fileExtension) {
            return UTIHelper.GetUTI(fileExtension);
        }
    }
}
