/*
 * Converts SupportedOS model instances to and from plain dictionaries. SerializeToPFMXDictionary
 * writes an instance under PFMX vocabulary keys, DeserializeFromPFMXFragment reads one back, and
 * DeserializeFromProfileCreator reads the "pfm_" keys of a Profile Creator subkey for one platform
 * model. Both readers take an optional parent SupportedOS and fill each field left null from it,
 * so a nested entry only has to state what differs. TrimmingForSerialization runs the other way
 * and nulls every field that equals the parent's. Both readers can return the parent reference
 * itself, and the reference check at the top of the trimming step turns that back into nothing to
 * write.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.Serialization.Vocabularies;
using static NORSANEX.Manifests.Serialization.Vocabularies.PFMX.SupportedOSesVocabulary;

namespace NORSANEX.Manifests.Serialization;

public class PFMSupportedOSSerialization
{
    /// <summary>
    /// Serializes a SupportedOSes Model Instance onto a Dictionary representing a PFM Manifest Fragment ready for PFMX injection.
    /// </summary>
    internal static Dictionary<string, object> SerializeToPFMXDictionary(SupportedOS modelInstance, bool rootLevel)
    {
        // A new dictionary is built for each call, with one entry written per field under its PFMX
        // key. The SharedIPad and UserEnrollment fields are turned into nested dictionaries by
        // their own serializers.
        var pfmFragment = new Dictionary<string, object>();
        
        // At the root, an instance with no Introduced value is written as "all". Below the root,
        // null is passed on so the entry inherits from its parent when read back. Example:
        // rootLevel true with Introduced null gives "all", while rootLevel false with Introduced
        // null gives null.
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.Introduced, modelInstance.Introduced ?? (rootLevel ? "all" : null));
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.Deprecated, modelInstance.Deprecated);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.Removed, modelInstance.Removed);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.DeviceChannel, modelInstance.DeviceChannel);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.UserChannel, modelInstance.UserChannel);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.Supervised, modelInstance.Supervised);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.RequiresDEP, modelInstance.RequiresDEP);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.UserApprovedMDM, modelInstance.UserApprovedMDM);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.AllowManualInstall, modelInstance.AllowManualInstall);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.SharedIPad, PFMSharedIPadSerialization.SerializeToDictionary(modelInstance.SharedIPad));
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.UserEnrollment, PFMUserEnrollmentSerialization.SerializeToDictionary(modelInstance.UserEnrollment));
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.AlwaysSkippable, modelInstance.AlwaysSkippable);
        pfmFragment.Set(PFMX.SupportedOSesVocabulary.Multiple, modelInstance.Multiple);
        
        return pfmFragment;
    }
    
    /// <summary>
    /// Creates a SupportedOSes Model Instance from a Dictionary representing a PFM Manifest Fragment.
    /// </summary>
    internal static SupportedOS DeserializeFromPFMXFragment(Dictionary<string, object> pfmFragment, SupportedOS parent = null)
    {
        // Each local starts as null, meaning "not stated in this fragment". Any nulls left after
        // the loop are filled from the parent.
        string introduced = null;
        string deprecated = null;
        string removed = null;
        var  deviceChannel = (bool?) null;
        var  userChannel = (bool?) null;
        var  supervised = (bool?) null;
        var  requiresDEP = (bool?) null;
        var userApprovedMDM = (bool?) null;
        var  allowManualInstall = (bool?) null;
        var sharedIPad = (SharedIPad?) null;
        var userEnrollment = (UserEnrollment?) null;
        var alwaysSkippable = (bool?) null;
        var  multiple = (bool?) null;
        
        // Keys that match no case, such as pfmx_access_rights, are passed over without error.
        foreach(var kvp in pfmFragment)
        {
            switch(kvp.Key)
            {
                case PFMX.SupportedOSesVocabulary.Introduced:
                    // A non-string value skips only this key and leaves introduced null. The
                    // string "n/a" makes the whole method return null at once, discarding every
                    // other key and the parent.
                    if (kvp.Value is not string introducedString)
                        continue;
                    else if (introducedString == "n/a")
                        return null;
                    else
                        introduced = introducedString;
                    break;
                case PFMX.SupportedOSesVocabulary.Deprecated:
                    // The `as` cast turns a value of the wrong type into null, which then counts
                    // as absent and falls back to the parent below.
                    deprecated = kvp.Value as string;
                    break;
                case PFMX.SupportedOSesVocabulary.Removed:
                    removed = kvp.Value as string;
                    break;
                case PFMX.SupportedOSesVocabulary.DeviceChannel:
                    // `as bool?` gives the boolean for a boxed bool and null for anything else,
                    // including the string "true".
                    deviceChannel = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.UserChannel:
                    userChannel = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.Supervised:
                    supervised = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.RequiresDEP:
                    requiresDEP = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.UserApprovedMDM:
                    userApprovedMDM = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.AllowManualInstall:
                    allowManualInstall = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.SharedIPad:
                    // A non-dictionary value becomes null rather than throwing; see
                    // ObjectToSharedIPadTransformer.
                    sharedIPad = ObjectToSharedIPadTransformer(kvp.Value);
                    break;
                case PFMX.SupportedOSesVocabulary.UserEnrollment:
                    userEnrollment = ObjectToUserEnrollmentTransformer(kvp.Value);
                    break;
                case PFMX.SupportedOSesVocabulary.AlwaysSkippable:
                    alwaysSkippable = kvp.Value as bool?;
                    break;
                case PFMX.SupportedOSesVocabulary.Multiple:
                    multiple = kvp.Value as bool?;
                    break;
            }
        }

        // The parent fallback runs after the loop, so values stated in the fragment always win.
        // With no parent, ?. yields null and the field stays absent. Example: a fragment holding
        // only pfmx_deprecated "16.0", with parent Introduced "14.0", gives Introduced "14.0" and
        // Deprecated "16.0".
        introduced ??= parent?.Introduced;
        deprecated ??= parent?.Deprecated;
        removed ??= parent?.Removed;
        
        deviceChannel ??= parent?.DeviceChannel;
        userChannel ??= parent?.UserChannel;
        supervised ??= parent?.Supervised;
        requiresDEP ??= parent?.RequiresDEP;
        userApprovedMDM ??= parent?.UserApprovedMDM;
        allowManualInstall ??= parent?.AllowManualInstall;
        sharedIPad ??= parent?.SharedIPad;
        userEnrollment ??= parent?.UserEnrollment;
        alwaysSkippable ??= parent?.AlwaysSkippable;
        multiple ??= parent?.Multiple;
        
        var modelInstance = new SupportedOS(introduced, deprecated, removed, deviceChannel, userChannel, supervised, requiresDEP, userApprovedMDM, allowManualInstall, sharedIPad, userEnrollment, alwaysSkippable, multiple);
#pragma warning disable CS0618 // Type or member is obsolete
        // When the merged result equals the parent, the parent reference is returned instead of
        // the new instance. Example: an empty fragment inherits every field, equals the parent,
        // and comes back as the parent itself.
        if (modelInstance.Equals(parent))
            return parent;
        return modelInstance;
#pragma warning restore CS0618 // Type or member is obsolete
    }
    
    /// <summary>
    /// Creates a SupportedOSes Model Instance from a Dictionary representing a Profile Creator Manifest Subkey, along with a reference to the same PC Manifest's root-level dictionary.
    /// </summary>
    internal static SupportedOS DeserializeFromProfileCreator(Dictionary<string, object> subkey, SupportedOSes.Models model, SupportedOS parent = null)
    {
        // The three key names depend on the platform model. A null name means that model has no
        // such key, and the matching value stays null.
        var introducedKey = PFMSupportedOSesSerialization.ProfileCreatorMinKey(model);
        var deprecatedKey = PFMSupportedOSesSerialization.ProfileCreatorDeprecationKey(model);
        var maxKey = PFMSupportedOSesSerialization.ProfileCreatorMaxKey(model);
        
        var introduced = introducedKey is not null ? subkey.Get(introducedKey) as string : null;
        var deprecated = deprecatedKey is not null ? subkey.Get(deprecatedKey) as string : null;
        var lastAvailable = maxKey is not null ? subkey.Get(maxKey) as string : null;
        
        // The model stores the version in which a key is removed, but this key gives the last
        // version that still has it. The removed version is therefore taken as the one after it
        // for this model, via OSVersionHelper.
        var removed = lastAvailable is not null ? OSVersionHelper.GetVersionSucceeding(lastAvailable, model) : null;
        // Supervised is never read for macOS. Other platforms read pfm_supervised, and a non-bool
        // value there yields null.
        var supervised = model == SupportedOSes.Models.macOS ? (bool?) null : subkey.Get("pfm_supervised") as bool?;
        // RequiresDEP has no Profile Creator key here and always stays null, so it can only come
        // from the parent. The next three fields are set only in the macOS branch.
        var requiresDEP = (bool?) null;
        var userApprovedMDM = (bool?) null;
        var deviceChannel = (bool?) null;
        var userChannel = (bool?) null;
        
        if (model is SupportedOSes.Models.macOS)
        {
            userApprovedMDM = subkey.Get("pfm_user_approved") as bool?;
            if (subkey.Get("pfm_targets") is List<object> targets)
            {
                var stringTargets = targets.OfType<string>().ToList();
                // A channel is set to true when listed and left null, not false, when absent, so
                // an unlisted channel still inherits. Example: targets ["system", 5] gives
                // DeviceChannel true and UserChannel null, since OfType drops the 5.
                deviceChannel = stringTargets.Contains("system") ? true : null;
                userChannel = stringTargets.Contains("user") ? true : null;
            }
        }
        
        var uniqueValue = subkey.Get("pfm_unique");
        // pfm_unique is the inverse of Multiple: true gives false, false gives true, and a missing
        // or non-bool value gives null.
        var multiple = uniqueValue is bool uniqueBool ? (bool?) !uniqueBool : null;
        
        // If this subkey states nothing of its own, the parent instance is returned unchanged, so
        // trimming later treats it as identical; with no parent, the listed platform is supported
        // with no limits.
        return ((introduced is null && deprecated is null && removed is null && supervised is null && userApprovedMDM is null && multiple is null && deviceChannel is null && userChannel is null) && parent is not null) ? parent : new SupportedOS(
            ResolveValueWithParent(introduced, parent?.Introduced),
            ResolveValueWithParent(deprecated, parent?.Deprecated),
            ResolveValueWithParent(removed, parent?.Removed),
            deviceChannel: ResolveValueWithParent(deviceChannel, parent?.DeviceChannel),
            userChannel: ResolveValueWithParent(userChannel, parent?.UserChannel),
            supervised: ResolveValueWithParent(supervised, parent?.Supervised),
            requiresDEP: ResolveValueWithParent(requiresDEP, parent?.RequiresDEP),
            userApprovedMDM: ResolveValueWithParent(userApprovedMDM, parent?.UserApprovedMDM),
            allowManualInstall: ResolveValueWithParent(null, parent?.AllowManualInstall),
            sharedIPad: ResolveValueWithParent(null, parent?.SharedIPad),
            userEnrollment: ResolveValueWithParent(null, parent?.UserEnrollment),
            alwaysSkippable: ResolveValueWithParent(null, parent?.AlwaysSkippable),
            multiple: ResolveValueWithParent(multiple, parent?.Multiple)
        );
    }
    
    /// <summary>
    /// Resolves a value by considering inheritance from a parent.
    /// If the extracted value is null, it returns the parent value if available.
    /// </summary>
    /// <param name="extractedValue">The value extracted from the manifest, which may be null.</param>
    /// <param name="parentValue">The value from the parent, used as fallback when the extracted value is null.</param>
    /// <returns>The resolved value for the field, based on whether inheritance is possible or not.</returns>
    private static T ResolveValueWithParent<T>(object extractedValue, T parentValue)
    {
        // Pattern order matters: null is tested first, then a value of type T is taken as is, and
        // any other type falls back to the parent. Example with T string and parent "12.0": "13.0"
        // gives "13.0", null gives "12.0", and a boxed bool also gives "12.0".
        return extractedValue switch
        {
            // If the extracted value is null, inherit from the parent if possible
            null => parentValue,
            // Return the extracted value if it's not null
            T nonNullValue => nonNullValue,
            // The extracted value has an unexpected type, inherit from the parent
            _ => parentValue
        };
    }
    
    /// <summary>
    /// Only a Dictionary&lt;string, object&gt; is passed to the SharedIPad deserializer; any other
    /// value, including null, yields null.
    /// </summary>
    private static SharedIPad? ObjectToSharedIPadTransformer(object? opaqueObject)
    {
        if (opaqueObject is not Dictionary<string, object> opaqueSharedIPad)
            return null;

        return PFMSharedIPadSerialization.DeserializeFromPFMFragment(opaqueSharedIPad);
    }

    /// <summary>
    /// A dictionary, even an empty one, always yields a UserEnrollment, because
    /// DeserializeFromPFMFragment builds one whose missing fields are null.
    /// </summary>
    private static UserEnrollment? ObjectToUserEnrollmentTransformer(object? opaqueObject)
    {
        if (opaqueObject is not Dictionary<string, object> opaqueUserEnrollment)
            return null;

        return PFMUserEnrollmentSerialization.DeserializeFromPFMFragment(opaqueUserEnrollment);
    }

    // This must contain the EXACT opposite of the deserialization logic.
    // Care must be taken to get the "emptiness" checks correct.
    internal static SupportedOS TrimmingForSerialization(SupportedOS modelInstance, SupportedOS parentInstance)
    {
        // This check pairs with the readers returning the parent reference, so an unchanged
        // instance writes nothing. Past this point parentInstance must be non-null, because every
        // line below reads its fields.
        if (ReferenceEquals(modelInstance, parentInstance))
            return null;

        // A field equal to the parent's becomes null so the reader inherits it again. Example:
        // parent Introduced "14.0" with model "14.0" gives null, while model "15.0" keeps "15.0".
        var introduced = parentInstance.Introduced == modelInstance.Introduced ? null : modelInstance.Introduced;
        var deprecated = parentInstance.Deprecated == modelInstance.Deprecated ? null : modelInstance.Deprecated;
        var removed = parentInstance.Removed == modelInstance.Removed ? null : modelInstance.Removed;
        
        var deviceChannel = parentInstance.DeviceChannel == modelInstance.DeviceChannel ? null : modelInstance.DeviceChannel;
        var userChannel = parentInstance.UserChannel == modelInstance.UserChannel ? null : modelInstance.UserChannel;
        var supervised = parentInstance.Supervised == modelInstance.Supervised ? null : modelInstance.Supervised;
        var requiresDEP = parentInstance.RequiresDEP == modelInstance.RequiresDEP ? null : modelInstance.RequiresDEP;
        var userApprovedMDM = parentInstance.UserApprovedMDM == modelInstance.UserApprovedMDM ? null : modelInstance.UserApprovedMDM;
        var allowManualInstall = parentInstance.AllowManualInstall == modelInstance.AllowManualInstall ? null : modelInstance.AllowManualInstall;
        var sharedIPad = parentInstance.SharedIPad == modelInstance.SharedIPad ? null : modelInstance.SharedIPad;
        var userEnrollment = parentInstance.UserEnrollment == modelInstance.UserEnrollment ? null : modelInstance.UserEnrollment;
        var alwaysSkippable = parentInstance.AlwaysSkippable == modelInstance.AlwaysSkippable ? null : modelInstance.AlwaysSkippable;
        var multiple = parentInstance.Multiple == modelInstance.Multiple ? null : modelInstance.Multiple;
        
        // When every field matches the parent, null is returned instead of an empty instance, so
        // no empty entry is written.
        if (introduced is null && deprecated is null && removed is null && deviceChannel is null && userChannel is null && supervised is null && requiresDEP is null && userApprovedMDM is null && allowManualInstall is null && sharedIPad is null && userEnrollment is null && alwaysSkippable is null && multiple is null)
            return null;

        return new SupportedOS(introduced, deprecated, removed, deviceChannel, userChannel, supervised, requiresDEP, userApprovedMDM, allowManualInstall, sharedIPad, userEnrollment, alwaysSkippable, multiple);
    }
}
