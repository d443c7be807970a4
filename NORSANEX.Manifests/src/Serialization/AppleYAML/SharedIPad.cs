/*
 * Mirrors a manifest entry's shared iPad settings as YAML-mapped properties and converts them both
 * ways. The model constructor turns the model's mode enum into its lowercase YAML string, and
 * ToModel maps the string back through the same table. Equality compares values, including the
 * scopes arrays.
 */
using YamlDotNet.Serialization;
using System.Linq;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
    [YamlSerializable]
    public class SharedIPad : System.IEquatable<SharedIPad>
    {
        /// <summary>
        /// Both conversions use this one table, so a mode string must be one of these four
        /// lowercase keys or null. ToModel's indexer throws KeyNotFoundException for any other
        /// string, such as "Allowed".
        /// </summary>
        internal static readonly System.Collections.Immutable.ImmutableDictionary<string, Manifests.SharedIPad.Modes> ModeStringMap = System.Collections.Immutable.ImmutableDictionary<string, Manifests.SharedIPad.Modes>.Empty
                .Add(@"allowed", Manifests.SharedIPad.Modes.Allowed)
                .Add(@"required", Manifests.SharedIPad.Modes.Required)
                .Add(@"forbidden", Manifests.SharedIPad.Modes.Forbidden)
                .Add(@"ignored", Manifests.SharedIPad.Modes.Ignored);

        [YamlMember(Alias = "mode")]
        public string? Mode { get; set; }

        [YamlMember(Alias = "devicechannel")]
        public bool? DeviceChannel { get; set; }

        [YamlMember(Alias = "userchannel")]
        public bool? UserChannel { get; set; }

        [YamlMember(Alias = "allowed-scopes")]
        public string[]? AllowedScopes { get; set; }

        public SharedIPad() { }

        public SharedIPad(Manifests.SharedIPad modelInstance)
        {
                    // This is a reverse lookup by value. When no entry matches, FirstOrDefault
                    // returns a default pair whose Key is null, so Mode is left null.
                    var foundMode = ModeStringMap.FirstOrDefault(kvp => kvp.Value.Equals(modelInstance.Mode));

                    this.Mode = foundMode.Key;

                    this.DeviceChannel= modelInstance.DeviceChannel;
                    this.UserChannel= modelInstance.UserChannel;

                    // ToArray gives a new array, so this object does not share the model's
                    // collection.
                    this.AllowedScopes= modelInstance.AllowedScopes?.ToArray();
}

        public bool Equals(SharedIPad? other)
            => other is not null &&
                Mode == other.Mode &&
                DeviceChannel == other.DeviceChannel &&
                UserChannel == other.UserChannel &&
                Utilities.SequencesEqualOrBothNull(AllowedScopes, other.AllowedScopes);

        public Manifests.SharedIPad ToModel()
        {
            var modeValue = this.Mode is null ? (Manifests.SharedIPad.Modes?)null : SharedIPad.ModeStringMap[this.Mode!];

            return new (
                mode: modeValue,

                deviceChannel: this.DeviceChannel,

                userChannel: this.UserChannel,

                allowedScopes: this.AllowedScopes);
        }
    }
}
