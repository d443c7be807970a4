/*
 * Converts a SupportedOSes model to and from two dictionary forms: a nested PFMX form keyed by
 * platform name, and the flat "pfm_*" keys used by Profile Creator. Both serialization paths first
 * reduce the model against a parent or manifest instance, so only values that differ are written.
 * The PFMX path also marks parent platforms missing from the child with a removal instance.
 * Deserialization hands each platform's values to PFMSupportedOSSerialization, merges the results
 * with the parent, and returns the parent itself when the merged result equals it. The Profile
 * Creator map knows fewer platforms than the PFMX map, so visionOS and watchOS never produce
 * Profile Creator platform entries or keys.
 */
#nullable enable

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests.Serialization;


public class PFMSupportedOSesSerialization
{
	/// <summary>
	/// To be used when serializing a given manifest for storage in the given manifest.
	/// </summary>
	/// <param name="modelInstance">Additional or overriding values to be serialized.</param>
	/// <param name="parentInstance">Default values already set.</param>
	/// <returns>Dictionary containing the serialized SupportedOSes, minus values that match the parent instance.</returns>
	public static Dictionary<string, object>? SerializeToPFMXDictionary(SupportedOSes modelInstance, SupportedOSes? parentInstance)
	{
		// Trimming returns null when the model equals the parent, and then there is nothing to
		// write.
		var trimmedForSerialization = TrimmedForPFMXSerialization(modelInstance, parentInstance);
		if (trimmedForSerialization is null)
		{
			return null;
		}

		// With no parent the trimmed instance is the model itself, and it is serialized as root
		// level.
		return SerializeToPFMXDictionary(trimmedForSerialization, rootLevel: parentInstance is null);
	}

	public static Dictionary<string, object>? SerializeToPFMXDictionary(SupportedOSes modelInstance, bool rootLevel = true)
	{
		var dict = new Dictionary<string, object>();

		foreach (var supportedOSPair in modelInstance.AllSupportedOSes)
		{
			// Reverse lookup: the key whose mapped model equals this platform's model, for example
			// macOS gives "macOS".
			var platform = PFMXModelStringMap.FirstOrDefault(kvp => kvp.Value.Equals(supportedOSPair.Key)).Key;

			var platformDict = PFMSupportedOSSerialization.SerializeToPFMXDictionary(supportedOSPair.Value, rootLevel: rootLevel);
			dict[platform] = platformDict;
		}

		return dict;
	}

	/// <summary>
	/// Serialize to a "pfm_*" fragment as required by Profile Creator into a dictionary, mapping the end-keys to the desired serialized values.
	/// </summary>
	/// <returns>Dictionary containing the "pfm_*" values with which to populate the containing dictionary.</returns>
	internal static Dictionary<string, object> SerializeToProfileCreator(SupportedOSes modelInstance, SupportedOSes? manifestInstance)
	{
		var dict = new Dictionary<string, object>();

		// Platforms

		if (manifestInstance is null || !manifestInstance.AllModels.SetEquals(modelInstance.AllModels))
		{
			// Getting the platforms from the input dictionaries isn't reliable, because some platforms *may* have
			// no settable keys under them. To be ultra-safe we need to check which platforms are non-null.

			List<string>? platforms = null;

			foreach (var model in modelInstance.AllModels)
			{
				// All known platforms from the model should be included in the string map.
				var platform = ProfileCreatorModelStringMap.FirstOrDefault(kvp => kvp.Value.Equals(model)).Key;
				// Models absent from ProfileCreatorModelStringMap, such as visionOS, are skipped,
				// so a model covering only those platforms writes no "pfm_platforms" key.
				if (platform != null)
				{
					platforms ??= [];
					platforms.Add(platform);
				}
			}

			if (platforms != null && platforms.Count() > 0)
			{
				// Sorted so the output order does not depend on set iteration, for example macOS
				// then iOS becomes ["iOS", "macOS"].
				var orderedPlatforms = platforms.OrderBy(platform => platform).ToList();
				dict["pfm_platforms"] = orderedPlatforms;
			}
		}

		// Requirement values

		var reducedInstance = ReducedForProfileCreatorSerialization(modelInstance, manifestInstance);
		// Null means the model equals the manifest, so only the platform list, if any, is
		// returned.
		if (reducedInstance is null) { return dict; }

		foreach (var (model, supportedOS) in reducedInstance.AllSupportedOSes)
		{
			// Min / Introduced "_min"
			if (supportedOS.Introduced is { } introduced && ProfileCreatorMinKey(model) is { } minKey)
			{
				dict[minKey] = introduced;
			}

			// Deprecated "_deprecated"
			if (supportedOS.Deprecated is { } deprecated && ProfileCreatorDeprecationKey(model) is { } deprecationKey)
			{
				dict[deprecationKey] = deprecated;
			}

			// Removed "_max"
			if (supportedOS.Removed is { } removed && ProfileCreatorMaxKey(model) is { } maxKey)
			{
				// We need to "decrement" the value to avoid a gap in coverage
				if (OSVersionHelper.GetVersionPreceding(removed, model) is { } max)
				{
					dict[maxKey] = max;
				}
			}

			// Model-specific "pfm_*" values
			switch (model)
			{
				case SupportedOSes.Models.iOS:
				{
					if (supportedOS.Supervised == true)
					{
						dict["pfm_supervised"] = true;
					}
					break;
				}
				case SupportedOSes.Models.macOS:
					{
						List<object> targets = [];

						if (supportedOS.DeviceChannel == true)
						{
							targets.Add("system");
						}
						if (supportedOS.UserChannel == true)
						{
							targets.Add("user");
						}
						if (targets.Count > 0)
						{
							dict["pfm_targets"] = targets;
						}

						// Unlike the channel flags, this is written whenever set, including an
						// explicit false.
						if (supportedOS.UserApprovedMDM is { } userApprovedMDM)
						{
							dict["pfm_user_approved"] = userApprovedMDM;
						}
						break;
					}
				case SupportedOSes.Models.tvOS:
				{
					if (supportedOS.Supervised == true)
					{
						dict["pfm_supervised"] = true;
					}
					break;
				}
				default:
					break;
			}
			
			// Multiple "pfm_unique"
			if (supportedOS.Multiple is { } multiple && manifestInstance is null)
			{
				dict["pfm_unique"] = !multiple;
			}
		}

		return dict;
	}


	/// <summary>
	/// Maps PFMX platform keys to models for all five platforms. Deserialization looks up the key
	/// directly, and serialization does a reverse search by value.
	/// </summary>
	private static readonly ImmutableDictionary<string, SupportedOSes.Models> PFMXModelStringMap = ImmutableDictionary<string, SupportedOSes.Models>.Empty
	.Add("iOS", SupportedOSes.Models.iOS)
	.Add("macOS", SupportedOSes.Models.macOS)
	.Add("tvOS", SupportedOSes.Models.tvOS)
	.Add("visionOS", SupportedOSes.Models.visionOS)
	.Add("watchOS", SupportedOSes.Models.watchOS);

	/// <summary>
	/// A subset of the PFMX map. Platforms missing here are ignored when reading "pfm_platforms" or
	/// "pfm_n_platforms" and omitted when writing them.
	/// </summary>
	private static readonly ImmutableDictionary<string, SupportedOSes.Models> ProfileCreatorModelStringMap = ImmutableDictionary<string, SupportedOSes.Models>.Empty
	.Add("iOS", SupportedOSes.Models.iOS)
	.Add("macOS", SupportedOSes.Models.macOS)
	.Add("tvOS", SupportedOSes.Models.tvOS);


	public static SupportedOSes? DeserializeFromPFMXFragment(Dictionary<string, object> pfmFragment, SupportedOSes? parent = null)
	{
		var models = new Dictionary<SupportedOSes.Models, SupportedOS>();
		// Tracks parent platforms not yet seen in the fragment, so they can be copied over
		// unchanged afterwards.
		var remainingParentModels = parent is not null ? new HashSet<SupportedOSes.Models>(parent.AllModels) : null;

		foreach (var platformValues in pfmFragment)
		{
			// Unknown platform keys and values that are not dictionaries are skipped without
			// error.
			if (PFMXModelStringMap.TryGetValue(platformValues.Key, out var model))
			{
				if (platformValues.Value is Dictionary<string, object> subkey)
				{
					// Only calculate parent SupportedOS if it will be needed
					if (parent is null || parent[model] is not null)
					{
						// Removed before deserializing, so if the platform deserializes to null it
						// is dropped instead of falling back to the parent's value.
						remainingParentModels?.Remove(model);

						var parentSupportedOS = parent?[model];
						if (PFMSupportedOSSerialization.DeserializeFromPFMXFragment(subkey, parentSupportedOS) is { } supportedOS)
						{
							models[model] = supportedOS;
						}
					}
				}
			}
		}

		// If there are more values in parent, copy those too
		if (parent is not null)
		{
			if (remainingParentModels is { Count: > 0 })
			{
				foreach (var model in remainingParentModels)
				{
					if (parent[model] is { } supportedOS)
					{
						models[model] = supportedOS;
					}
				}				
			}
		}

		var supportedOSes = new SupportedOSes(models);

		// Returns the existing parent instance instead of a new equal copy when nothing differs.
		return supportedOSes.Equals(parent) ? parent : supportedOSes;
	}


	public static SupportedOSes? DeserializeFromProfileCreator(Dictionary<string, object> subkey, SupportedOSes? parent = null)
	{
		var models = new Dictionary<SupportedOSes.Models, SupportedOS>();

		var parentModels = parent?.AllModels ?? [];
		HashSet<SupportedOSes.Models> applicableModels;
		// An explicit "pfm_platforms" list sets the platforms outright. Otherwise the parent's
		// platforms are used minus any listed in "pfm_n_platforms". With neither a list nor a
		// parent, the set is empty and so is the result.
		if (subkey.Get("pfm_platforms") is List<object> platforms)
		{
			applicableModels = ModelsFromProfileCreator(platforms);
		}
		else
		{
			// AllModels is a fresh copy, so the removals below leave the parent untouched.
			applicableModels = parentModels;
			if (subkey.Get("pfm_n_platforms") is List<object> excludedPlatforms)
			{
				foreach (var excludedModel in ModelsFromProfileCreator(excludedPlatforms))
				{
					applicableModels.Remove(excludedModel);
				}
			}
		}

		foreach (var model in applicableModels)
		{
			var parentSupportedOS = parent?[model];
			// Each platform is read from the same flat dictionary, with the parent's value for
			// that platform as its base.
			if (PFMSupportedOSSerialization.DeserializeFromProfileCreator(subkey, model, parentSupportedOS) is { } modelSupportedOS)
			{
				// When the result equals the parent's value, the parent instance is stored instead
				// of the new copy.
				if (!modelSupportedOS.Equals(parentSupportedOS))
				{
					models[model] = modelSupportedOS;
				}
				else
				{
					models[model] = parentSupportedOS;
				}
			}
		}

		var result = new SupportedOSes(models);

		return result.Equals(parent) ? parent : result;
	}


	private static HashSet<SupportedOSes.Models> ModelsFromProfileCreator(List<object> platforms)
	{
		var models = new HashSet<SupportedOSes.Models>();

		// Non-string entries and unknown names are ignored, and the set collapses duplicates.
		foreach (var platform in platforms.OfType<string>())
		{
			if (ProfileCreatorModelStringMap.TryGetValue(platform, out var model))
			{
				models.Add(model);
			}
		}
		
		return models;
	}
	

	/// <summary>
	/// Yields the version key for iOS, macOS and tvOS only, and null for any other model so callers
	/// skip the write.
	/// </summary>
	internal static string? ProfileCreatorMinKey(SupportedOSes.Models model)
	{
		return model switch
		{
			SupportedOSes.Models.iOS => "pfm_ios_min",
			SupportedOSes.Models.macOS => "pfm_macos_min",
			SupportedOSes.Models.tvOS => "pfm_tvos_min",
			_ => null
		};
	}
	
	internal static string? ProfileCreatorDeprecationKey(SupportedOSes.Models model)
	{
		return model switch
		{
			SupportedOSes.Models.iOS => "pfm_ios_deprecated",
			SupportedOSes.Models.macOS => "pfm_macos_deprecated",
			SupportedOSes.Models.tvOS => "pfm_tvos_deprecated",
			_ => null
		};
	}
	
	internal static string? ProfileCreatorMaxKey(SupportedOSes.Models model)
	{
		return model switch
		{
			SupportedOSes.Models.iOS => "pfm_ios_max",
			SupportedOSes.Models.macOS => "pfm_macos_max",
			SupportedOSes.Models.tvOS => "pfm_tvos_max",
			_ => null
		};
	}


	/// <summary>
	/// Returns null when the model equals the parent, returns the model unchanged at root level,
	/// and otherwise builds an instance of per-platform differences plus removal markers.
	/// </summary>
	internal static SupportedOSes? TrimmedForPFMXSerialization(SupportedOSes modelInstance, SupportedOSes? parentInstance)
	{
		if (modelInstance.Equals(parentInstance)) { return null; }

		if (parentInstance is null) { return modelInstance; }

		var models = new Dictionary<SupportedOSes.Models, SupportedOS>();
		var checkForRemoval = new HashSet<SupportedOSes.Models>();

		foreach (var (model, modelSupportedOS) in modelInstance.AllSupportedOSes)
		{
			if (parentInstance[model] is { } parentSupportedOS)
			{
				if (PFMSupportedOSSerialization.TrimmingForSerialization(modelSupportedOS, parentSupportedOS) is { } trimmedModelSupportedOS)
				{
					models[model] = trimmedModelSupportedOS;
				}
			}
			// Every child platform is recorded here, even when trimming yields null, so it is
			// never treated as removed.
			checkForRemoval.Add(model);
		}

		// Check for models declared in parent but absent from child, then mark those models with the SerializationRemoval instance
		foreach (var model in parentInstance.AllModels.Except(checkForRemoval))
		{
			if (!models.ContainsKey(model))
			{
				models[model] = SupportedOS.SerializationRemovalInstance();
			}
		}

		// Null when no platform has a difference left to write.
		return models.Count == 0 ? null : new SupportedOSes(models);
	}


	/// <remarks>
	/// For Profile Creator "pfm_" key serialization...
	/// Given a model instance that inherited values from a parent instance, simplify into a new instance that doesn't inherit values.
	/// </remarks>
	private static SupportedOSes? ReducedForProfileCreatorSerialization(SupportedOSes modelInstance, SupportedOSes? manifestInstance)
	{
		if (manifestInstance is null) { return modelInstance; }

		if (modelInstance.Equals(manifestInstance)) { return null; }

		var models = new Dictionary<SupportedOSes.Models, SupportedOS>();

		foreach (var (model, modelSupportedOS) in modelInstance.AllSupportedOSes)
		{
			var parentSupportedOS = manifestInstance[model];

			if (parentSupportedOS is not null)
			{
				// Each field survives only when it differs from the manifest. For example,
				// Supervised true in both becomes null and is not written, while false against a
				// manifest's true is kept.
				var deviceChannel = parentSupportedOS.DeviceChannel == modelSupportedOS.DeviceChannel ? null : modelSupportedOS.DeviceChannel;
				var userChannel = parentSupportedOS.UserChannel == modelSupportedOS.UserChannel ? null : modelSupportedOS.UserChannel;
				var supervised = parentSupportedOS.Supervised == modelSupportedOS.Supervised ? null : modelSupportedOS.Supervised;
				var requiresDEP = parentSupportedOS.RequiresDEP == modelSupportedOS.RequiresDEP ? null : modelSupportedOS.RequiresDEP;
				var userApprovedMDM = parentSupportedOS.UserApprovedMDM == modelSupportedOS.UserApprovedMDM ? null : modelSupportedOS.UserApprovedMDM;
				// Multiple is kept only when the manifest leaves it unset; any manifest value
				// suppresses the child's.
				var multiple = parentSupportedOS.Multiple is not null ? default(bool?) : modelSupportedOS.Multiple;

				var introduced = parentSupportedOS.Introduced == modelSupportedOS.Introduced ? null : modelSupportedOS.Introduced;
				var deprecated = parentSupportedOS.Deprecated == modelSupportedOS.Deprecated ? null : modelSupportedOS.Deprecated;
				var removed = parentSupportedOS.Removed == modelSupportedOS.Removed ? null : modelSupportedOS.Removed;

				// A platform is added only if at least one field still differs. Platforms the
				// manifest lacks are skipped entirely.
				if (introduced != null ||
					deprecated != null ||
					removed != null ||
					deviceChannel != null ||
					userChannel != null ||
					supervised != null ||
					requiresDEP != null ||
					userApprovedMDM != null ||
					multiple != null)
				{
					// The four null arguments mean those remaining fields are not carried into the
					// reduced instance.
					models[model] = new SupportedOS(
						introduced,
						deprecated,
						removed,
						deviceChannel,
						userChannel,
						supervised,
						requiresDEP,
						userApprovedMDM,
						null,
						null,
						null,
						null,
						multiple);
				}
			}
		}

		return models.Count == 0 ? null : new SupportedOSes(models);
	}
}
