/*
 * Maps a UserEnrollment to and from a small dictionary. The Mode enum becomes one of four
 * lowercase strings through a single lookup table used in both directions, and Behavior passes
 * through as a string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.Serialization.Vocabularies;
using static NORSANEX.Manifests.Serialization.Vocabularies.PFMX.SupportedOSesVocabulary.UserEnrollmentVocabulary;

namespace NORSANEX.Manifests.Serialization;

internal static class PFMUserEnrollmentSerialization
{
    private static readonly ImmutableDictionary<string, UserEnrollment.Modes> ModeStringMap = ImmutableDictionary<string, UserEnrollment.Modes>.Empty
        .Add("allowed", UserEnrollment.Modes.Allowed)
        .Add("required", UserEnrollment.Modes.Required)
        .Add("forbidden", UserEnrollment.Modes.Forbidden)
        .Add("ignored", UserEnrollment.Modes.Ignored);
    
    internal static Dictionary<string, object> SerializeToDictionary(UserEnrollment? modelInstance)
    {
        if (modelInstance is not {} unwrappedModelInstance)
            return null;
        
        var pfmFragment = new Dictionary<string, object>();
        
        // This is a reverse lookup by value. A mode with no entry, or no mode at all, finds the
        // default pair, whose Key is null. Example: Modes.Required gives "required".
        var modeKey = ModeStringMap.FirstOrDefault(kvp => kvp.Value.Equals(unwrappedModelInstance.Mode)).Key;
        pfmFragment.Set(Mode, modeKey);
        pfmFragment.Set(Behavior, unwrappedModelInstance.Behavior);

        return pfmFragment;
    }
    
    internal static UserEnrollment DeserializeFromPFMFragment(Dictionary<string, object> pfmFragment)
    {
        UserEnrollment.Modes? mode = null;
        // Mode stays null unless the key is present, holds a string, and that string is in the
        // table.
        if (pfmFragment.TryGetValue(Mode, out var modeObject) && modeObject is string modeString && ModeStringMap.TryGetValue(modeString, out var mappedMode))
            mode = mappedMode; 
        var behavior = pfmFragment.Get(Behavior) as string;
        
        return new UserEnrollment(mode, behavior);
    }
}
