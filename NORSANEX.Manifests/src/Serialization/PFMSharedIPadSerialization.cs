/*
 * Converts a SharedIPad model to and from a dictionary with pfmx_ keys. Both directions use one
 * mode-to-string table. Values of the wrong type or with unknown text are read back as null rather
 * than rejected.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests.Serialization;

internal class PFMSharedIPadSerialization
{
    #region Map

        /// <summary>
        /// The single table for both directions, so each mode has exactly one string form.
        /// </summary>
        private static readonly ImmutableDictionary<string, SharedIPad.Modes> ModeStringMap = ImmutableDictionary<string, SharedIPad.Modes>.Empty
            .Add("allowed", SharedIPad.Modes.Allowed)
            .Add("required", SharedIPad.Modes.Required)
            .Add("forbidden", SharedIPad.Modes.Forbidden)
            .Add("ignored", SharedIPad.Modes.Ignored);

    #endregion Map
    
    #region Serialization
    
        internal static Dictionary<string, object?>? SerializeToDictionary(SharedIPad? modelInstance)
        {
            if (modelInstance is not { } unwrappedModelInstance)
            {
                return null;
            }
            
            Dictionary<string, object?> pfmFragment = new();

            // Reverse lookup by value. A mode missing from the table gives the default pair, so
            // mode is null.
            string? mode = ModeStringMap.FirstOrDefault(kvp => kvp.Value.Equals(unwrappedModelInstance.Mode)).Key;
            pfmFragment.Set("pfmx_mode", mode);
            
            pfmFragment.Set("pfmx_device_channel", unwrappedModelInstance.DeviceChannel);
            pfmFragment.Set("pfmx_user_channel", unwrappedModelInstance.UserChannel);
            pfmFragment.Set("pfmx_allowed_scopes", unwrappedModelInstance.AllowedScopes?.ToList());

            return pfmFragment;
        }
    
    #endregion Serialization

    #region Deserialization

        /// <summary>
        /// Reads each key by type. A missing key, an unrecognized mode string or a value of another
        /// type leaves the matching property null.
        /// </summary>
        internal static SharedIPad DeserializeFromPFMFragment(Dictionary<string, object?> pfmFragment)
        {
            SharedIPad.Modes? mode = null;
            if (pfmFragment.Get("pfmx_mode") is string modeString && ModeStringMap.TryGetValue(modeString, out SharedIPad.Modes modeOut))
            {
                mode = modeOut;
            }
            
            bool? deviceChannel = pfmFragment.Get("pfmx_device_channel") as bool?;
            bool? userChannel = pfmFragment.Get("pfmx_user_channel") as bool?;
            // Scopes must come as a List<object>. Entries that are not strings are skipped by
            // OfType.
            IEnumerable<string>? allowedScopes = (pfmFragment.Get("pfmx_allowed_scopes") as List<object>)?.OfType<string>();

            return new SharedIPad(mode, deviceChannel, userChannel, allowedScopes);
        }

    #endregion Deserialization
}
