/*
 * Immutable record of one platform's availability data: version strings for introduced, deprecated
 * and removed, plus nullable flags and nested Shared iPad and user enrollment values, where null
 * means the key was absent. Merging layers a second record over this one field by field. The
 * version predicates settle null or empty inputs first, then compare the stored string against the
 * caller's version through Utilities.CompareVersionStrings.
 */
using System;

namespace NORSANEX.Manifests {
    public class SupportedOS : IEquatable<SupportedOS> {
        public string? Introduced { get; }
        public string? Deprecated { get; }
        public string? Removed { get; }

        public bool? DeviceChannel { get; }
        public bool? UserChannel { get; }
        public bool? Supervised { get; }

        public bool? RequiresDEP { get; }
        public bool? UserApprovedMDM { get; }
        public bool? AllowManualInstall { get; }
        public SharedIPad? SharedIPad { get; }
        public UserEnrollment? UserEnrollment { get; }
        public bool? AlwaysSkippable { get; }
        public bool? Multiple { get; }

        public SupportedOS(string? introduced,
                           string? deprecated,
                           string? removed,
                           bool? deviceChannel,
                           bool? userChannel,
                           bool? supervised,
                           bool? requiresDEP,
                           bool? userApprovedMDM,
                           bool? allowManualInstall,
                           SharedIPad? sharedIPad,
                           UserEnrollment? userEnrollment,
                           bool? alwaysSkippable,
                           bool? multiple) {
            Introduced = introduced;
            Deprecated = deprecated;
            Removed = removed;

            DeviceChannel = deviceChannel;
            UserChannel = userChannel;
            Supervised = supervised;

            RequiresDEP = requiresDEP;
            UserApprovedMDM = userApprovedMDM;
            AllowManualInstall = allowManualInstall;
            SharedIPad = sharedIPad;
            UserEnrollment = userEnrollment;
            AlwaysSkippable = alwaysSkippable;
            Multiple = multiple;
        }

        /// <summary>
        /// Compares field by field; the nullable bools and nullable structs use lifted ==, so two
        /// nulls match while null against a value does not, and strings compare by ordinal content.
        /// </summary>
        public bool Equals(SupportedOS? other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other is null) {
                return false;
            }

            return Introduced == other.Introduced &&
                Deprecated == other.Deprecated &&
                Removed == other.Removed &&
                DeviceChannel == other.DeviceChannel &&
                UserChannel == other.UserChannel &&
                Supervised == other.Supervised &&
                RequiresDEP == other.RequiresDEP &&
                UserApprovedMDM == other.UserApprovedMDM &&
                AllowManualInstall == other.AllowManualInstall &&
                SharedIPad == other.SharedIPad &&
                UserEnrollment == other.UserEnrollment &&
                AlwaysSkippable == other.AlwaysSkippable &&
                Multiple == other.Multiple;
        }

        /// <summary>
        /// Any argument that is not a SupportedOS, null included, gives false before the typed
        /// Equals runs.
        /// </summary>
        public override bool Equals(object? other) {
            if (other is not SupportedOS supportedOS) {
                return false;
            }
            if (ReferenceEquals(this, supportedOS)) {
                return true;
            }
            return Equals(supportedOS);
        }

        /// <summary>
        /// Hashes the same thirteen values that Equals compares.
        /// </summary>
        public override int GetHashCode() {
            return (Introduced, Deprecated, Removed, DeviceChannel, UserChannel, Supervised, RequiresDEP,
                UserApprovedMDM, AllowManualInstall, SharedIPad, UserEnrollment, AlwaysSkippable, Multiple).GetHashCode();
        }

        /// <summary>
        /// A null left side equals only a null right side; otherwise the typed Equals decides,
        /// which also handles a null right side.
        /// </summary>
        public static bool operator ==(SupportedOS? lhs, SupportedOS? rhs) {
            return lhs is null ? rhs is null : lhs.Equals(rhs);
        }

        public static bool operator !=(SupportedOS? lhs, SupportedOS? rhs) {
            return lhs is null ? rhs is not null : !lhs.Equals(rhs);
        }

        /// <summary>
        /// Builds a new record where each field of addedSupportedOS wins when it is non-null and
        /// this record's value fills the gaps; for example Introduced null over "14.0" keeps
        /// "14.0", while Supervised true over null gives true. Neither input is changed.
        /// </summary>
        public SupportedOS Merging(SupportedOS addedSupportedOS) {
            return new SupportedOS(
                addedSupportedOS.Introduced ?? Introduced,
                addedSupportedOS.Deprecated ?? Deprecated,
                addedSupportedOS.Removed ?? Removed,
                addedSupportedOS.DeviceChannel ?? DeviceChannel,
                addedSupportedOS.UserChannel ?? UserChannel,
                addedSupportedOS.Supervised ?? Supervised,
                addedSupportedOS.RequiresDEP ?? RequiresDEP,
                addedSupportedOS.UserApprovedMDM ?? UserApprovedMDM,
                addedSupportedOS.AllowManualInstall ?? AllowManualInstall,
                addedSupportedOS.SharedIPad ?? SharedIPad,
                addedSupportedOS.UserEnrollment ?? UserEnrollment,
                addedSupportedOS.AlwaysSkippable ?? AlwaysSkippable,
                addedSupportedOS.Multiple ?? Multiple);
        }

        /// <summary>
        /// An empty afterVersion returns true whatever Introduced holds, and a null or empty
        /// Introduced returns false; otherwise the result is true only when
        /// CompareVersionStrings(afterVersion, Introduced) reports OrderedAscending, and any other
        /// result gives false.
        /// </summary>
        public bool IntroducedAfterVersion(string afterVersion) {
            if (string.IsNullOrEmpty(afterVersion)) {
                return true;
            }

            var introduced = Introduced;
            if (introduced == null || string.IsNullOrEmpty(introduced)) {
                return false;
            }

            return Utilities.CompareVersionStrings(afterVersion, introduced) == Utilities.ComparisonResult.OrderedAscending;
        }

        /// <summary>
        /// True when Deprecated is at or before the version; a missing Deprecated gives false.
        /// </summary>
        public bool DeprecatedOnOrBeforeVersion(string onOrBeforeVersion) {
            // An empty argument returns true before Deprecated is looked at, so a missing
            // Deprecated still yields true in that case.
            if (string.IsNullOrEmpty(onOrBeforeVersion)) {
                return true;
            }

            var deprecated = Deprecated;
            if (deprecated == null || string.IsNullOrEmpty(deprecated)) {
                return false;
            }

            // Deprecated is passed first, and every result other than OrderedDescending returns
            // true, which is what makes the bound inclusive.
            return Utilities.CompareVersionStrings(deprecated, onOrBeforeVersion) != Utilities.ComparisonResult.OrderedDescending;
        }

        /// <summary>
        /// Applies the same rules to Removed: an empty argument gives true, a missing Removed gives
        /// false, and otherwise any comparison of Removed against the argument other than
        /// OrderedDescending gives true.
        /// </summary>
        public bool RemovedOnOrBeforeVersion(string onOrBeforeVersion) {
            if (string.IsNullOrEmpty(onOrBeforeVersion)) {
                return true;
            }

            var removed = Removed;
            if (removed == null || string.IsNullOrEmpty(removed)) {
                return false;
            }

            return Utilities.CompareVersionStrings(removed, onOrBeforeVersion) != Utilities.ComparisonResult.OrderedDescending;
        }

        /// <summary>
        /// Returns a record whose only set field is Introduced, holding the literal "n/a"; every
        /// other field is null, so Merging it over another record replaces Introduced and keeps all
        /// other fields.
        /// </summary>
        internal static SupportedOS SerializationRemovalInstance() {
            return new SupportedOS(
                "n/a",
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null);
        }
    }
}
