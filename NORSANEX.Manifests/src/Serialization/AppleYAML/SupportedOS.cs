/*
 * Holds one operating system's support record as read from YAML and turns it into the model. Any
 * field the entry leaves null is filled from a parent record. The model constructor copies values
 * the other way and wraps the nested shared iPad and user enrollment settings in their own YAML
 * classes. ToModel does the merge with one ResolveValueWithParent call per field, and returns null
 * when the entry marks the system as not applicable.
 */
using YamlDotNet.Serialization;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
    [YamlSerializable]
    public class SupportedOS : System.IEquatable<SupportedOS>
    {
        [YamlMember(Alias = "introduced")]
        public string? Introduced { get; set; }

        [YamlMember(Alias = "deprecated")]
        public string? Deprecated { get; set; }

        [YamlMember(Alias = "removed")]
        public string? Removed { get; set; }

        [YamlMember(Alias = "devicechannel")]
        public bool? DeviceChannel { get; set; }

        [YamlMember(Alias = "userchannel")]
        public bool? UserChannel { get; set; }

        [YamlMember(Alias = "supervised")]
        public bool? Supervised { get; set; }

        [YamlMember(Alias = "requiresdep")]
        public bool? RequiresDEP { get; set; }

        [YamlMember(Alias = "userapprovedmdm")]
        public bool? UserApprovedMDM { get; set; }

        [YamlMember(Alias = "allowmanualinstall")]
        public bool? AllowManualInstall { get; set; }

        [YamlMember(Alias = "sharedipad")]
        public SharedIPad? SharedIPad { get; set; }

        [YamlMember(Alias = "userenrollment")]
        public UserEnrollment? UserEnrollment { get; set; }

        [YamlMember(Alias = "always-skippable")]
        public bool? AlwaysSkippable { get; set; }

        [YamlMember(Alias = "multiple")]
        public bool? Multiple { get; set; }

        [YamlMember(Alias = "allowed-enrollments")]
        public string[]? AllowedEnrollments { get; set; }

        [YamlMember(Alias = "allowed-scopes")]
        public string[]? AllowedScopes { get; set; }

        public SupportedOS() { }

        public SupportedOS(Manifests.SupportedOS modelInstance)
        {
                
                this.Introduced = modelInstance.Introduced;
                this.Deprecated = modelInstance.Deprecated;
                this.Removed = modelInstance.Removed;

                this.DeviceChannel = modelInstance.DeviceChannel;
                this.UserChannel = modelInstance.UserChannel;
                this.Supervised = modelInstance.Supervised;
                this.RequiresDEP = modelInstance.RequiresDEP;
                this.UserApprovedMDM = modelInstance.UserApprovedMDM;
                this.AllowManualInstall = modelInstance.AllowManualInstall;

                // Value unwraps the model's nullable setting, and the null test ahead of it keeps
                // Value from being read on an empty one.
                this.SharedIPad = modelInstance.SharedIPad is null ? null : new (modelInstance.SharedIPad.Value);

                this.UserEnrollment = modelInstance.UserEnrollment is null ? null : new (modelInstance.UserEnrollment.Value);

                this.AlwaysSkippable = modelInstance.AlwaysSkippable;
                this.Multiple = modelInstance.Multiple;
}

        public bool Equals(SupportedOS? other)
        {
            // This compares references, as the class defines no == operator, so the same instance
            // is equal without checking fields.
            if (this == other) {
                return true;
            }

            if (other is null) return false;

            // The nested SharedIPad and UserEnrollment are compared by their Equals, and both
            // arrays element by element, so separately loaded equal entries compare equal.
            return this.Introduced == other.Introduced &&
                this.Deprecated == other.Deprecated &&
                this.Removed == other.Removed &&
                this.DeviceChannel == other.DeviceChannel &&
                this.UserChannel == other.UserChannel &&
                this.Supervised == other.Supervised &&
                this.RequiresDEP == other.RequiresDEP &&
                this.UserApprovedMDM == other.UserApprovedMDM &&
                this.AllowManualInstall == other.AllowManualInstall &&
                EqualityComparer<SharedIPad>.Default.Equals(this.SharedIPad, other.SharedIPad) &&
                EqualityComparer<UserEnrollment>.Default.Equals(this.UserEnrollment, other.UserEnrollment) &&
                this.AlwaysSkippable == other.AlwaysSkippable &&
                this.Multiple == other.Multiple &&
                Utilities.SequencesEqualOrBothNull(this.AllowedEnrollments, other.AllowedEnrollments) &&
                Utilities.SequencesEqualOrBothNull(this.AllowedScopes, other.AllowedScopes);
        }

        public Manifests.SupportedOS? ToModel(Manifests.SupportedOS? parent = null)
        {
            // The literal "n/a" in introduced marks the system as not applicable. No model is
            // built, and neither the other fields nor the parent are consulted.
            if (this.Introduced == "n/a") {
                return null;
            }

            // Each field takes the entry's own value when set and the parent's otherwise. For
            // example, with Introduced null and a parent introduced of "14.0", the result carries
            // "14.0". Supervised false still beats a parent's true, because only null falls back.
            // The nested settings are taken whole: an entry with a sharedipad block replaces the
            // parent's block entirely rather than merging its fields.
            return new (
                introduced: ResolveValueWithParent<string>(Introduced, parent?.Introduced),
	                deprecated: ResolveValueWithParent<string>(Deprecated, parent?.Deprecated),
	                removed: ResolveValueWithParent<string>(Removed, parent?.Removed),

	                deviceChannel: ResolveValueWithParent<bool?>(DeviceChannel, parent?.DeviceChannel),
	                userChannel: ResolveValueWithParent<bool?>(UserChannel, parent?.UserChannel),
	                supervised: ResolveValueWithParent<bool?>(Supervised, parent?.Supervised),
	                requiresDEP: ResolveValueWithParent<bool?>(RequiresDEP, parent?.RequiresDEP),
	                userApprovedMDM: ResolveValueWithParent<bool?>(UserApprovedMDM, parent?.UserApprovedMDM),
	                allowManualInstall: ResolveValueWithParent<bool?>(AllowManualInstall, parent?.AllowManualInstall),

	                sharedIPad: ResolveValueWithParent<Manifests.SharedIPad?>(SharedIPad?.ToModel(), parent?.SharedIPad),
	                userEnrollment: ResolveValueWithParent<Manifests.UserEnrollment?>(UserEnrollment?.ToModel(), parent?.UserEnrollment),

	                alwaysSkippable: ResolveValueWithParent<bool?>(AlwaysSkippable, parent?.AlwaysSkippable),

	                multiple: ResolveValueWithParent<bool?>(Multiple, parent?.Multiple)
        );
        }

        /// <summary>
        /// The value comes in as object so that reference fields and nullable value fields fit one
        /// method. A null value, or one not of type T, yields the parent's value. A boxed bool
        /// passes the is test for T of bool? and is returned as it is.
        /// </summary>
        private static T ResolveValueWithParent<T>(object? extractedValue, T? parentValue)
        {
            if (extractedValue is null) {
                    return parentValue;
                }

                if (extractedValue is T valueOfType) {
                    return valueOfType;
                }

                return parentValue;
            }
    }
}
