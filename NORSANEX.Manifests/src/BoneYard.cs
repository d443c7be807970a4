namespace NORSANEX.Manifests;

using System.Collections.Generic;
using System.Linq;


/// Contains functionality for extracting the 'essential' information from an asset manifest.
public class BoneYard
{
    private BoneYard() { }

    /// Retrieves the top level skeleton from an asset manifest at a given URI,
    /// using a list of keys to be preserved from the subkeys.
    public static Dictionary<string, object> Skeleton(System.Uri inputUri, HashSet<string>? keeping = null)
    {
        // Only the first loaded manifest is used, and First throws if none are returned.
        var manifest = Utilities.LoadManifests([inputUri]).First();
        // pfm_name and pfm_subkeys are always set by GetSubkeySkeleton, so they are removed from
        // the kept set; the same set is then applied at every nesting level.
        var except = keeping != null ? new HashSet<string>(keeping.Except(new HashSet<string> { "pfm_name", "pfm_subkeys" })) : null;

        return GetSubkeySkeleton(manifest, except);
    }

    /// Generates top level skeleton for a given manifest, keeping preserved keys in the top level and its subkeys.
    private static Dictionary<string, object> GetSubkeySkeleton(Dictionary<string, object> subkey, HashSet<string>? keeping)
    {
        Dictionary<string, object> skeleton = [];

        // A pfm_name that is not a string is dropped rather than copied.
        if (subkey.TryGetValue("pfm_name", out var nameObj))
            if (nameObj is string nameString)
                skeleton["pfm_name"] = nameString;

        // Entries of pfm_subkeys that are not dictionaries are skipped, so the skeleton can hold
        // fewer children than the source.
        if (subkey.TryGetValue("pfm_subkeys", out var subkeysObj))
            if (subkeysObj is List<object> subkeysList)
                skeleton["pfm_subkeys"] = GetSubkeySkeletons(subkeysList.OfType<Dictionary<string, object>>().ToList(), keeping);

        // Kept keys are copied after pfm_name and pfm_subkeys.
        if (keeping != null)
            foreach (var key in keeping)
                if (subkey.TryGetValue(key, out var value))
                    skeleton[key] = value;

        return skeleton;
    }

    /// Generates subkey skeletons for a given collection of subkeys.
    private static List<Dictionary<string, object>> GetSubkeySkeletons(List<Dictionary<string,object>> subkeys, HashSet<string>? keeping)
    {
        List<Dictionary<string, object>> skeletons = [];

        foreach (var subkey in subkeys)
            skeletons.Add(GetSubkeySkeleton(subkey, keeping));

        return skeletons;
    }
}
