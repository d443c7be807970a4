/*
 * Builds a SharedIPad, freezing the allowed scopes into an immutable array, and compares two
 * values by mode and both channel flags.
 */
using System.Collections.Immutable;

namespace NORSANEX.Manifests {
    public readonly partial struct SharedIPad {
        public SharedIPad(Modes? mode, bool? deviceChannel, bool? userChannel, IEnumerable<string>? allowedScopes) {
            Mode = mode;
            DeviceChannel = deviceChannel;
            UserChannel = userChannel;
            // A null sequence stays null rather than becoming an empty array.
            AllowedScopes = allowedScopes?.ToImmutableArray();
        }

        public bool Equals(SharedIPad other) {
            return Mode == other.Mode && DeviceChannel == other.DeviceChannel && UserChannel == other.UserChannel;
        }
    }
}
