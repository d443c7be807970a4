/*
 * Value type pairing an optional enrollment mode with an optional behavior string, where null
 * means the value is absent. Equality compares both members, with two nulls matching, and the hash
 * uses the same pair, so equal values hash alike; the == and != operators delegate to Equals.
 */
using System;

namespace NORSANEX.Manifests {
    public readonly struct UserEnrollment : IEquatable<UserEnrollment> {
        public enum Modes {
            Allowed = 0,
            Required = 1,
            Forbidden = 2,
            Ignored = 3,
        }

        public Modes? Mode { get; }
        public string? Behavior { get; }

        public UserEnrollment(Modes? mode, string? behavior) {
            Mode = mode;
            Behavior = behavior;
        }

        public bool Equals(UserEnrollment other) {
            return Mode == other.Mode &&
                   Behavior == other.Behavior;
        }

        public override bool Equals(object? obj) {
            return obj is UserEnrollment other && Equals(other);
        }

        public override int GetHashCode() {
            return (Mode, Behavior).GetHashCode();
        }

        public static bool operator ==(UserEnrollment lhs, UserEnrollment rhs) {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(UserEnrollment lhs, UserEnrollment rhs) {
            return !lhs.Equals(rhs);
        }
    }
}
