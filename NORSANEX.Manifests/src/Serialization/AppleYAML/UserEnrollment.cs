/*
 * Mirrors a manifest entry's user enrollment settings for YAML. The mode is kept as a lowercase
 * string and Behavior passes through unchanged in both directions. The same mode table serves the
 * model constructor and ToModel.
 */
using YamlDotNet.Serialization;
using System.Linq;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
    [YamlSerializable]
    public class UserEnrollment : System.IEquatable<UserEnrollment>
    {
        /// <summary>
        /// Only these four lowercase keys convert back, and ToModel throws KeyNotFoundException for
        /// any other non-null mode string.
        /// </summary>
        static readonly System.Collections.Immutable.ImmutableDictionary<string, Manifests.UserEnrollment.Modes> ModeStringMap = System.Collections.Immutable.ImmutableDictionary<string, Manifests.UserEnrollment.Modes>.Empty
                .Add(@"allowed", Manifests.UserEnrollment.Modes.Allowed)
                .Add(@"required", Manifests.UserEnrollment.Modes.Required)
                .Add(@"forbidden", Manifests.UserEnrollment.Modes.Forbidden)
                .Add(@"ignored", Manifests.UserEnrollment.Modes.Ignored);

        [YamlMember(Alias = "mode")]
        public string? Mode { get; set; }

        [YamlMember(Alias = "behavior")]
        public string? Behavior { get; set; }

        public UserEnrollment() { }

        public UserEnrollment(global::NORSANEX.Manifests.UserEnrollment modelInstance)
        {
            // A model mode not found among the values leaves Mode null, since FirstOrDefault then
            // returns a default pair with a null Key.
            var foundMode = ModeStringMap.FirstOrDefault(kvp => kvp.Value.Equals(modelInstance.Mode));

            this.Mode = foundMode.Key;

            this.Behavior = modelInstance.Behavior;
        }

        public bool Equals(UserEnrollment? other)
            => other is not null &&
                Mode == other.Mode &&
                Behavior == other.Behavior;

        public Manifests.UserEnrollment ToModel()
        {
            var modeValue = this.Mode is null ? (Manifests.UserEnrollment.Modes?)null : UserEnrollment.ModeStringMap[this.Mode!];

            return new (
                mode: modeValue,

                behavior: this.Behavior);
        }
    }
}
