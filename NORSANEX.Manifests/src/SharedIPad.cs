/*
 * Value type holding an optional mode, two optional channel flags and an optional list of allowed
 * scopes, each nullable so that absence is distinct from false or empty. Equals(object) and the ==
 * and != operators all delegate to the typed Equals(SharedIPad).
 */
using System;
using System.Collections.Immutable;

namespace NORSANEX.Manifests {
    public readonly partial struct SharedIPad : IEquatable<SharedIPad> {
        public enum Modes {
            Allowed = 0,
            Required = 1,
            Forbidden = 2,
            Ignored = 3,
        }

        // `null` signifies "Not present"
        public Modes? Mode { get; }
        public bool? DeviceChannel { get; }
        public bool? UserChannel { get; }
        public ImmutableArray<string>? AllowedScopes { get; }

        public override bool Equals(object? obj) {
            return obj is SharedIPad other && Equals(other);
        }

        /// <summary>
        /// The hash combines only Mode and the two channel flags.
        /// </summary>
        public override int GetHashCode() {
            return (Mode, DeviceChannel, UserChannel).GetHashCode();
        }

        public static bool operator ==(SharedIPad lhs, SharedIPad rhs) {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(SharedIPad lhs, SharedIPad rhs) {
            return !lhs.Equals(rhs);
        }
    }
}
