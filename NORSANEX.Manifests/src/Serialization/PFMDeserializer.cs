/*
 * Builds a Manifest tree from a parsed property-list dictionary. It reads plain pfm keys, pfmx
 * extensions, cydaTra keys and Profile Creator keys. The private Deserialize walks one dictionary
 * and maps each known key onto the Manifest or KeySchema it is filling. It parks keys that need
 * later reconciliation in locals and resolves them after the loop. It then recurses into
 * pfm_subkeys through DeserializeSubkeys and finally records leftover keys as unprocessed. The
 * instance fields carry group and segment data from nested calls back to the root call, which
 * builds Groups only after all subkeys have been read.
 */
using System.Collections.Immutable;
using Claunia.PropertyList;
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests.Serialization;

/// <summary>
/// One instance serves a whole recursion: the found* fields are filled by nested Deserialize calls
/// and consumed by the root call.
/// </summary>
internal class PFMDeserializer
{
	/// <summary>
	/// Root dictionary of the property list; every constructor sets it, and Deserialize() starts
	/// from it.
	/// </summary>
	internal NSDictionary Source;

	/// <summary>
	/// Value of pfm_cydatra_groups, mapping a group title to a list of subkey names; only assigned
	/// while filling a Manifest.
	/// </summary>
	private Dictionary<string, object>? foundCydaTraGroups;

	/// <summary>
	/// Titles from pfm_cydatra_groups_order; InstantiateGroups places the groups listed here first,
	/// in this order.
	/// </summary>
	private List<object>? foundCydaTraGroupsOrder;

	/// <summary>
	/// Whole dictionaries of direct Manifest children that carry pfm_segments. They are gathered
	/// during DeserializeSubkeys and turned into groups afterwards by the root call.
	/// </summary>
	private List<NSDictionary>? foundProfileCreatorSegments;

	internal PFMDeserializer(string path)
	{
		// A property list whose root is not a dictionary is rejected with
		// PFMDeserializationPlistNotDictionaryException.
		if (PropertyListParser.Parse(path) is not NSDictionary source)
		{
			throw new PFMDeserializationPlistNotDictionaryException();
		}

		Source = source;
	}

	internal PFMDeserializer(Stream stream)
	{
		// Same root check as the path constructor, reading from a stream that the caller has
		// already opened.
		if (PropertyListParser.Parse(stream) is not NSDictionary source)
		{
			throw new PFMDeserializationPlistNotDictionaryException();
		}

		Source = source;
	}

	/// <summary>
	/// Uses an already parsed dictionary as it is, without any check.
	/// </summary>
	internal PFMDeserializer(NSDictionary source)
	{
		Source = source;
	}

	internal Manifest Deserialize()
	{
		var newManifest = new Manifest();
		// The root dictionary fills a new Manifest with no parent, so nothing is inherited at the
		// top level.
		Deserialize(Source, newManifest, null);
		
		return newManifest;
	}

	/// <summary>
	/// Works in three phases: the switch maps keys directly or parks them in the found* locals; the
	/// block after the loop reconciles parked values with ones already set; then subkeys, groups
	/// and unprocessed keys are handled. Inside the switch, continue means the key was consumed. A
	/// break (the key does not apply to this kind of target) and any unknown key fall through to
	/// being recorded as unprocessed.
	/// </summary>
	private void Deserialize(NSDictionary source, KeySchemaBase target, KeySchemaBase? targetParent)
	{
		NSArray? foundSubkeys = null;
		List<string>? foundRangeListTitles = null;
		bool? foundRangeListAllowsCustomValue = null;
		List<string>? foundPFMTargets = null;
		bool? foundPFMRequired = null;
		string? foundPFMTypeInput = null;
		NSDictionary? foundProfileCreatorOSKeys = null;
		string? foundPFMValueProcessor = null;
		// Names of source keys to keep verbatim on target.UnprocessedManifestKeys; created lazily,
		// so a fully understood dictionary stores nothing.
		HashSet<string>? unprocessedManifestKeySet = null;
		
		foreach (var keyValuePair in source)
		{
			switch (keyValuePair.Key)
			{
			#region PFM Keys
			case "pfm_conditionals":
			{
				if (target is KeySchema schema)
				{
					// A value that is not an array is dropped silently. Entries that are not
					// dictionaries, or that yield no Conditional, are filtered out; false marks
					// these as inclusion conditions.
					if (keyValuePair.Value.ToManifestObject() is not List<object> conditionalDictionaries) continue;
					
					var conditionals = conditionalDictionaries.OfType<Dictionary<string, object>>().Select(dictionary => PFMConditionalSerialization.DeserializeConditional(dictionary, false)).OfType<Conditional>().ToList();
					if (conditionals.Count <= 0) continue;
					
					// Appends rather than replaces, so pfm_conditionals and pfm_exclude both add
					// to the same array in whichever order they appear.
					schema.Conditionals = (schema.Conditionals ?? (schema.Conditionals = ImmutableArray<Conditional>.Empty)).AddRange(conditionals);
					continue;
				}

				break;
			}
			
			case "pfm_default":
			{
				if (target is KeySchema schema)
				{
					schema.DefaultValue = keyValuePair.Value.ToManifestObject();
					continue;
				}

				break;
			}
			
			case "pfm_description":
				target.Description = keyValuePair.Value.ToManifestObject() as string;
				continue;
			
			case "pfm_domain":
			{
				if (target is Manifest manifest)
				{
					manifest.Domain = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_exclude":
			{
				if (target is KeySchema schema)
				{
					if (keyValuePair.Value.ToManifestObject() is not List<object> conditionalDictionaries) continue;
					
					// Same as pfm_conditionals, but passes true, so these conditionals are read as
					// exclusions.
					var conditionals = conditionalDictionaries.OfType<Dictionary<string, object>>().Select(dictionary => PFMConditionalSerialization.DeserializeConditional(dictionary, true)).OfType<Conditional>().ToList();
					if (conditionals.Count <= 0) continue;
					
					schema.Conditionals = (schema.Conditionals ?? (schema.Conditionals = ImmutableArray<Conditional>.Empty)).AddRange(conditionals);
					continue;
				}

				break;
			}
			
			case "pfm_format":
			{
				if (target is KeySchema schema)
				{
					schema.Format = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			// The format version is accepted and discarded on a Manifest; on a KeySchema it is
			// kept as unprocessed.
			case "pfm_format_version":
				if (target is Manifest)
				{
					continue;
				}
				break;
			
			case "pfm_name":
			{
				if (target is KeySchema schema)
				{
					schema.Name = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_range_list":
			{
				if (target is KeySchema schema)
				{
					if (keyValuePair.Value.ToManifestObject() is not List<object> rangeList) continue;
					
					// The items keep their converted types; the titles for them are paired up
					// after the loop.
					schema.RangeList = ImmutableArray.ToImmutableArray(rangeList);
					continue;
				}

				break;
			}
			
			case "pfm_range_max":
			{
				if (target is KeySchema schema)
				{
					schema.RangeMax = keyValuePair.Value.ToManifestObject();
					continue;
				}

				break;
			}
			
			case "pfm_range_min":
			{
				if (target is KeySchema schema)
				{
					schema.RangeMin = keyValuePair.Value.ToManifestObject();
					continue;
				}

				break;
			}
			
			case "pfm_repetition_max":
			{
				if (target is KeySchema schema)
				{
					// The as long? cast leaves null for any value that is not a long, so a
					// non-integer limit clears the property instead of converting.
					schema.RepetitionMax = keyValuePair.Value.ToManifestObject() as long?;
					continue;
				}

				break;
			}
			
			case "pfm_repetition_min":
			{
				if (target is KeySchema schema)
				{
					schema.RepetitionMin = keyValuePair.Value.ToManifestObject() as long?;
					continue;
				}

				break;
			}
			
			case "pfm_require":
			{
				if (target is KeySchema schema)
				{
					// Unknown requirement strings set Requirement to null, which also stops
					// pfm_required from applying later only if a non-null value was set.
					schema.Requirement = ObjectToRequirementTypeTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_subkeys":
				// Kept as the raw NSArray and processed after the loop, so every property of this
				// key, including SupportedOSes, is final before its children inherit from it.
				foundSubkeys = keyValuePair.Value as NSArray;
				continue;
			
			case "pfm_targets":
			{
				// Applies to any target kind. Non-string entries are dropped; the list only
				// adjusts macOS channel flags once SupportedOSes is resolved.
				if (keyValuePair.Value.ToManifestObject() is not List<object> targetList)
				{
					continue;
				}

				foundPFMTargets = targetList.OfType<string>().ToList();
				continue;
			}
			
			case "pfm_title":
				target.Title = keyValuePair.Value.ToManifestObject() as string;
				continue;
			
			case "pfm_type":
			{
				if (target is KeySchema schema)
				{
					schema.DataType = ObjectToDataTypeTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_version":
			{
				if (target is Manifest manifest)
				{
					if (keyValuePair.Value is not NSNumber nsNumber) continue;
					manifest.Version = nsNumber.ToDouble();
					continue;
				}

				break;
			}
			#endregion
			
			#region PFMX Keys
			case "pfmx_comment":
				target.Comment = keyValuePair.Value.ToManifestObject() as string;
				continue;
			
			case "pfmx_supported_oses":
			{
				if (keyValuePair.Value is not NSDictionary nsDictionary) continue;
				// The parent's SupportedOSes is passed in so the fragment can be read relative to
				// it. This value takes precedence over Profile Creator OS keys, which are used
				// only while SupportedOSes is still null after the loop.
				target.SupportedOSes = PFMSupportedOSesSerialization.DeserializeFromPFMXFragment(nsDictionary.ToDictionary(), targetParent?.SupportedOSes);
				continue;
			}
			#endregion
			
			#region cydaTra Manifest Keys
			case "pfm_cydatra_allowed_data_signatures":
			{
				if (target is KeySchema schema)
				{
					schema.AllowedDataSignatures = AllowedDataSignaturesTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_allowed_file_extensions":
			{
				if (target is KeySchema schema)
				{
					schema.AllowedFileExtensions = ObjectToImmutableArrayOfStringTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_app_url":
			{
				if (target is Manifest manifest)
				{
					manifest.AppUri = ObjectToUriTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_category":
			{
				if (target is Manifest manifest)
				{
					manifest.Category = ObjectToManifestCategoryTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_control_type":
			{
				if (target is KeySchema schema)
				{
					schema.ControlType = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_documentation_url":
				target.DocumentationUri = ObjectToUriTransformer(keyValuePair.Value.ToManifestObject());
				continue;
			
			case "pfm_cydatra_file_based_payload":
			{
				if (target is Manifest manifest)
				{
					manifest.FileBasedPayload = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_ghost_key":
			{
				if (target is KeySchema schema)
				{
					schema.Ghost = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_groups":
			{
				if (target is Manifest manifest)
				{
					// Only a dictionary is kept. Anything else leaves the field null, so groups
					// fall back to Profile Creator segments.
					foundCydaTraGroups = keyValuePair.Value.ToManifestObject() as Dictionary<string, object>;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_groups_order":
			{
				if (target is Manifest manifest)
				{
					foundCydaTraGroupsOrder = keyValuePair.Value.ToManifestObject() as List<object>;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_icon":
			{
				if (target is Manifest manifest)
				{
					manifest.Icon = ObjectToImmutableArrayOfByte(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_icon_is_template":
			{
				if (target is Manifest manifest)
				{
					manifest.IconIsTemplate = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_indentation_level":
			{
				if (target is KeySchema schema)
				{
					schema.IndentationLevel = keyValuePair.Value.ToManifestObject() as long?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_interpreted":
			{
				if (target is Manifest manifest)
				{
					manifest.Interpreted = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_last_modification":
			{
				if (target is Manifest manifest)
				{
					manifest.LastModification = keyValuePair.Value.ToManifestObject() as DateTime?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_note":
				target.Note = keyValuePair.Value.ToManifestObject() as string;
				continue;
			
			case "pfm_cydatra_participating_bundle_ids":
			{
				if (target is Manifest manifest)
				{
					manifest.ParticipatingBundleIDs = ObjectToImmutableArrayOfStringTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_payload_file_data_subkey":
			{
				if (target is Manifest manifest)
				{
					manifest.PayloadFileDataSubkeyName = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_payload_file_name_subkey":
			{
				if (target is Manifest manifest)
				{
					manifest.PayloadFileNameSubkeyName = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_payload_reference":
			{
				if (target is KeySchema schema)
				{
					schema.PayloadReference = ObjectToImmutableArrayOfStringTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_pretty_range_list":
			{
				if (target is KeySchema schema)
				{
					schema.PrettyRangeList = PrettyRangeListTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_sensitive":
			{
				if (target is KeySchema schema)
				{
					schema.Sensitive = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_sorting_index":
			{
				if (target is KeySchema schema)
				{
					schema.SortingIndex = keyValuePair.Value.ToManifestObject() as long?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_sort_priority":
			{
				if (target is Manifest manifest)
				{
					// Convert.ToUInt32 throws OverflowException outside 0 to 4294967295, so a
					// value such as -1 is ignored and SortPriority stays unchanged. A non-integer
					// value is ignored as well.
					if (keyValuePair.Value.ToManifestObject() is not long value) continue;
					
					try
					{
						manifest.SortPriority = Convert.ToUInt32(value);
					}
					catch
					{
						// Ignored.
					}
					
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_suggestions":
			{
				if (target is KeySchema schema)
				{
					schema.Suggestions = SuggestionsTransformer(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_type_adapter":
			{
				if (target is KeySchema schema)
				{
					schema.TypeAdapter = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_user_editable":
			{
				if (target is KeySchema schema)
				{
					schema.UserEditable = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_user_visible":
			{
				if (target is KeySchema schema)
				{
					schema.UserVisible = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_value_placeholder":
			{
				if (target is KeySchema schema)
				{
					schema.ValuePlaceholder = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_cydatra_write_empty":
			{
				if (target is KeySchema schema)
				{
					schema.WriteEmpty = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			#endregion
			
			#region Profile Creator Keys
			case "pfm_allowed_file_types":
			{
				if (target is KeySchema schema)
				{
					// Profile Creator keys below use ??= where a cydaTra key feeds the same
					// property. If the cydaTra key came first, it is kept; if it comes later, its
					// plain assignment overwrites, so the cydaTra value wins in either order. If
					// any type fails to convert, the key is stored unprocessed instead.
					var allowedFileExtensions = ProfileCreatorAllowedFileTypesToAllowedFileExtensionsTransformer(keyValuePair.Value.ToManifestObject());
					if (allowedFileExtensions != null)
					{
						schema.AllowedFileExtensions ??= allowedFileExtensions;
						continue;
					}

					(unprocessedManifestKeySet ??= new HashSet<string>()).Add(keyValuePair.Key);
					continue;
				}

				break;
			}

			case "pfm_app_url":
			{
				if (target is Manifest manifest) {
						manifest.AppUri ??= ObjectToUriTransformer(keyValuePair.Value.ToManifestObject());
						continue;
				}
				break;
			}
				
			case "pfm_description_reference":
				// Serves as a fallback description and is also stored unprocessed, so the original
				// reference value is not lost.
				target.Description ??= keyValuePair.Value.ToManifestObject() as string;
				(unprocessedManifestKeySet ??= new HashSet<string>()).Add(keyValuePair.Key);
				continue;
			
			case "pfm_documentation_url":
				target.DocumentationUri ??= ObjectToUriTransformer(keyValuePair.Value.ToManifestObject());
				continue;
			
			case "pfm_excluded":
			{
				if (target is KeySchema schema)
				{
					// pfm_excluded feeds the ghost flag, with the same precedence rule as the
					// cydaTra ghost key.
					schema.Ghost ??= keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_icon":
			{
				if (target is Manifest manifest)
				{
					manifest.Icon ??= ObjectToImmutableArrayOfByte(keyValuePair.Value.ToManifestObject());
					continue;
				}

				break;
			}

			case "pfm_ios_deprecated" or "pfm_ios_max" or "pfm_ios_min":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_last_modified":
			{
				if (target is Manifest manifest)
				{
					manifest.LastModification ??= keyValuePair.Value.ToManifestObject() as DateTime?;
					continue;
				}

				break;
			}
			
			case "pfm_macos_deprecated" or "pfm_macos_max" or "pfm_macos_min":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_note":
				target.Note ??= keyValuePair.Value.ToManifestObject() as string;
				continue;
			
			case "pfm_n_platforms" or "pfm_platforms":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_range_list_allow_custom_value":
			{
				if (target is KeySchema)
				{
					// Parked until after the loop, where true moves the range list into
					// suggestions.
					foundRangeListAllowsCustomValue = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_range_list_titles":
			{
				if (target is KeySchema)
				{
					if (keyValuePair.Value.ToManifestObject() is not List<object> titleList) continue;
					
					// Stored unprocessed now and removed later only if the titles become a pretty
					// range list.
					foundRangeListTitles = titleList.OfType<string>().ToList();
					(unprocessedManifestKeySet ??= new HashSet<string>()).Add(keyValuePair.Key);
					continue;
				}

				break;
			}
			
			case "pfm_required":
			{
				if (target is KeySchema)
				{
					// Parked so that a pfm_require value takes precedence wherever it appears in
					// the dictionary.
					foundPFMRequired = keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_segments":
			{
				// A direct Manifest child with segments is stashed whole, and the method returns
				// at once. Keys after this one are not read, and no SupportedOSes, subkeys or
				// unprocessed keys are set. DeserializeSubkeys still adds the partly filled key,
				// which the root later removes by name. Under any other parent, the key is kept
				// unprocessed.
				if (targetParent is Manifest)
				{
					(foundProfileCreatorSegments ??= new List<NSDictionary>()).Add(source);
					return;
				}

				break;
			}
			
			case "pfm_sensitive":
			{
				if (target is KeySchema schema)
				{
					schema.Sensitive ??= keyValuePair.Value.ToManifestObject() as bool?;
					continue;
				}

				break;
			}
			
			case "pfm_supervised":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_tvos_deprecated" or "pfm_tvos_max" or "pfm_tvos_min":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_type_input":
			{
				if (target is KeySchema)
				{
					foundPFMTypeInput = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_unique":
			{
				// Treated as an availability key only on a Manifest; elsewhere it is kept
				// unprocessed.
				if (target is Manifest)
				{
					(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
					continue;
				}

				break;
			}
			
			case "pfm_user_approved":
				(foundProfileCreatorOSKeys ??= new NSDictionary())[keyValuePair.Key] = keyValuePair.Value;
				continue;
			
			case "pfm_value_placeholder":
			{
				if (target is KeySchema schema)
				{
					schema.ValuePlaceholder ??= keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}
			
			case "pfm_value_processor":
			{
				if (target is KeySchema)
				{
					foundPFMValueProcessor = keyValuePair.Value.ToManifestObject() as string;
					continue;
				}

				break;
			}

			// Recognised but not mapped; break sends both keys to the unprocessed set.
			case "pfm_substitution_variables" or "pfm_value_import_processor":
				break;
			#endregion
			}
			
			(unprocessedManifestKeySet ??= new HashSet<string>()).Add(keyValuePair.Key);
		}

		// Profile Creator OS keys count only when no pfmx_supported_oses value was read. A null
		// result leaves the field for the inheritance step below.
		if (target.SupportedOSes == null && foundProfileCreatorOSKeys != null)
		{
			var possiblePFMSupportedOSes = PFMSupportedOSesSerialization.DeserializeFromProfileCreator(foundProfileCreatorOSKeys.ToDictionary(), targetParent?.SupportedOSes);
			if (possiblePFMSupportedOSes != null)
			{
				target.SupportedOSes = possiblePFMSupportedOSes;
			}
		}
		// A key without its own availability inherits its parent's. The root Manifest has no
		// parent, so it stays null if nothing was found.
		target.SupportedOSes ??= targetParent?.SupportedOSes;

		// pfm_targets can only fill in macOS channel flags on an existing SupportedOSes; without
		// one, the targets are discarded.
		if (foundPFMTargets != null && target.SupportedOSes is { } existingSupportedOSes) {
			target.SupportedOSes = AddTargetsToSupportedOSes(foundPFMTargets, existingSupportedOSes);
		}

		if (target is KeySchema keySchema) {
			// Type input is interpreted only when no cydaTra control type or type adapter is set.
			// Otherwise pfm_type_input is dropped entirely, and only a value processor is kept
			// unprocessed.
			if (foundPFMTypeInput is not null && keySchema.ControlType is null && keySchema.TypeAdapter is null) {
				// Without a DataType, the type input is dropped and only a value processor is kept
				// unprocessed.
				if (keySchema.DataType is { } dataType) {
					// Both flags start as keep, and each recognised combination clears them.
					// Example: type input "string", DataType Data and processor "hex2data" give
					// ControlType "string" with adapter "data-to-hex-string", and neither key is
					// stored.
					var shouldStoreTypeInputInUnprocessedKeys = true;
					var shouldStoreValueProcessorInUnprocessedKeys = foundPFMValueProcessor != null;
					
					// An integer rendered as a boolean control is accepted only without a value
					// processor; with one, both keys stay unprocessed.
					if (foundPFMTypeInput == "boolean" && dataType == KeySchema.DataTypes.Integer && foundPFMValueProcessor == null) {
						keySchema.ControlType = foundPFMTypeInput;
						shouldStoreTypeInputInUnprocessedKeys = false;
					} else if (foundPFMTypeInput == "string") {
						if (dataType == KeySchema.DataTypes.Data) {
							// A null or base64 processor needs no adapter. Any other processor
							// leaves ControlType unset and both keys unprocessed.
							if (foundPFMValueProcessor == null || foundPFMValueProcessor == "base642data") {
								keySchema.ControlType = foundPFMTypeInput;
								shouldStoreTypeInputInUnprocessedKeys = false;
								shouldStoreValueProcessorInUnprocessedKeys = false;
							} else if (foundPFMValueProcessor == "hex2data") {
								keySchema.ControlType = foundPFMTypeInput;
								keySchema.TypeAdapter = "data-to-hex-string";
								shouldStoreTypeInputInUnprocessedKeys = false;
								shouldStoreValueProcessorInUnprocessedKeys = false;
							}
						} else if (dataType == KeySchema.DataTypes.Array && foundPFMValueProcessor == "x5002subjectArray") {
							keySchema.ControlType = foundPFMTypeInput;
							keySchema.TypeAdapter = "oid-and-value-arrays-to-x500-name";
							shouldStoreTypeInputInUnprocessedKeys = false;
							shouldStoreValueProcessorInUnprocessedKeys = false;
						}
					}

					if (shouldStoreTypeInputInUnprocessedKeys) {
						(unprocessedManifestKeySet ??= new HashSet<string>()).Add("pfm_type_input");
					}

					if (shouldStoreValueProcessorInUnprocessedKeys) {
						(unprocessedManifestKeySet ??= new HashSet<string>()).Add("pfm_value_processor");
					}
				} else if (foundPFMValueProcessor != null) {
					(unprocessedManifestKeySet ??= new HashSet<string>()).Add("pfm_value_processor");
				}
			} else if (foundPFMValueProcessor != null) {
				(unprocessedManifestKeySet ??= new HashSet<string>()).Add("pfm_value_processor");
			}
			
			// Custom values turn the fixed list into suggestions. This replaces any Suggestions
			// from pfm_cydatra_suggestions and clears RangeList, so the titles below pair with
			// Suggestions.
			if (foundRangeListAllowsCustomValue is true) {
				if (keySchema.RangeList is { } rangeList) {
					keySchema.Suggestions = rangeList;
					keySchema.RangeList = null;
				}
			}

			if (foundRangeListTitles != null) {
				// Titles pair with RangeList, or with Suggestions when the list was just moved
				// there.
				if ((keySchema.RangeList ?? keySchema.Suggestions) is { } rangeListAsArray) {
					if (keySchema.DataType is { } dataType) {
						// Pairs only when the counts match. Items [0, 1] with titles ["Off", "On"]
						// map each item's string form to its title. Three titles for two items
						// pair nothing, and the titles stay unprocessed.
						if (foundRangeListTitles.Count() == rangeListAsArray.Count()) {
							var prettyRangeList = new Dictionary<string, object>();
							var i = 0;
							foreach (var rangeListItem in rangeListAsArray) {
								// An item with no string form is skipped, but i still advances, so
								// later titles stay aligned. Two items with the same string form
								// keep the later title.
								if (PFMSerialization.StringRepresentationForRangeListItem(rangeListItem, dataType) is { } rangeListItemStringRepresentation) {
									prettyRangeList[rangeListItemStringRepresentation] = foundRangeListTitles[i];
								}

								i += 1;
							}

							if (prettyRangeList.Count() > 0) {
								// The titles were kept as unprocessed when read; they are now
								// the pretty range list.
								unprocessedManifestKeySet?.Remove("pfm_range_list_titles");
								keySchema.PrettyRangeList = prettyRangeList.ToImmutableDictionary();
							}
						}
					}
				}
			}

			if (foundPFMRequired is { } requirement)
			{
				// true maps to Always unless pfm_require already set a requirement. false only
				// assigns null where the value is already null, so it changes nothing.
				keySchema.Requirement ??= requirement ? KeySchema.RequirementType.Always : default(KeySchema.RequirementType?);
			}
		}

		if (foundSubkeys is not null)
		{
			// Children are read after this key's SupportedOSes is final, because each child
			// inherits it. Children carrying pfm_segments fill foundProfileCreatorSegments during
			// this call, before the groups below read it.
			DeserializeSubkeys(foundSubkeys, target);
		}

		if (target is Manifest targetManifest)
		{
			ImmutableArray<Group>? groups = null;

			// cydaTra groups take priority; Profile Creator segments are used only when
			// pfm_cydatra_groups was absent or was not a dictionary.
			if (foundCydaTraGroups is { } foundGroups)
			{
				var groupDetails = foundGroups.Select(supposedGroup =>
				{
					if (supposedGroup.Value is List<object> keyList)
					{
						return (Key: supposedGroup.Key, Value: keyList.OfType<string>().ToList());
					}

					// Groups whose value is not an array become null here and are removed by the
					// OfType filter.
					return ((string Key, List<string> Value)?) null;
				}).OfType<(string Key, List<string> Value)>().ToDictionary(specifiedPair => specifiedPair.Key, specifiedPair => specifiedPair.Value);

				groups = InstantiateGroups(groupDetails, foundCydaTraGroupsOrder, targetManifest);
			}
			else if (foundProfileCreatorSegments != null)
			{
				// Keeps only the conversions that come back as Dictionary<string, object>.
				var segmentKeys = new List<Dictionary<string, object>>(foundProfileCreatorSegments.Select(nsDictionary => nsDictionary.ToDictionary()).OfType<Dictionary<string, object>>());
				var segmentedSubkeys = ConvertSegmentedSubkeys(segmentKeys);
				
				// Groups are built only if pruning left at least one group with keys.
				if (segmentedSubkeys.Item1.Count() > 0)
				{
					groups = InstantiateGroups(segmentedSubkeys.Item1, segmentedSubkeys.Item2.OfType<object>().ToList(), targetManifest);
				}

				// The segmented control keys themselves are removed from the Manifest's subkeys,
				// since their content is now expressed as groups. This runs even when no groups
				// were built.
				foreach (var segmentKey in segmentKeys)
				{
					if (segmentKey.Get("pfm_name") is string segmentName)
					{
						target.RemoveSubkey(segmentName);
					}
				}
			}
			
			if (groups is ImmutableArray<Group> builtGroups)
			{
				targetManifest.Groups = builtGroups;
			}
		}

		// Runs last so that keys added during reconciliation, such as pfm_type_input, are
		// included, and range list titles removed there are not.
		if (unprocessedManifestKeySet != null)
		{
			StoreUnprocessedManifestKeys(source, target, unprocessedManifestKeySet);
		}
	}

	/// <summary>
	/// Resolves each group's subkey names against target.Subkeys, taking the first match by Name.
	/// Unknown names are dropped, so a group may end up empty.
	/// </summary>
	private ImmutableArray<Group> InstantiateGroups(Dictionary<string, List<string>> groupsDictionary, List<object>? groupsOrderList, KeySchemaBase target)
	{
		var unorderedGroups = new List<Group>();
		foreach (var keyValuePair in groupsDictionary)
		{
			var subkeyNames = keyValuePair.Value;
			var groupSubkeys = ImmutableList.CreateBuilder<KeySchema>();

			foreach (var groupKeyName in subkeyNames)
			{
				if (target.Subkeys?.FirstOrDefault(subkey => subkey.Name == groupKeyName) is { } subkey)
				{
					groupSubkeys.Add(subkey);
				}
			}

			unorderedGroups.Add(new Group(keyValuePair.Key, groupSubkeys.ToImmutable()));
		}

		if (groupsOrderList is null)
		{
			return ImmutableArray.ToImmutableArray(unorderedGroups);
		}
		else
		{
			// Groups named in the order list come first, then the rest in dictionary order. With
			// groups A, B, C and order ["C", "X", "A"], the result is C, A, B. "X" and any
			// repeated title match nothing, because matched groups are removed.
			var orderedGroups = new List<Group>();
			foreach (var orderItem in groupsOrderList.OfType<string>())
			{
				if (unorderedGroups.FirstOrDefault(unorderedGroup => unorderedGroup.Title == orderItem) is { } group)
				{
					unorderedGroups.Remove(group);
					orderedGroups.Add(group);
				}
			}
			orderedGroups.AddRange(unorderedGroups);

			return ImmutableArray.ToImmutableArray(orderedGroups);
		}
	}

	private void DeserializeSubkeys(NSArray subkeys, KeySchemaBase target)
	{
		// Non-dictionary entries are skipped. Each child is added after its own Deserialize, even
		// when that call returned early for pfm_segments.
		foreach (NSObject subkey in subkeys)
		{
			if (subkey is NSDictionary subkeyDictionary)
			{
				var newKeySchema = new KeySchema();
				Deserialize(subkeyDictionary, newKeySchema, target);
				target.AddSubkey(newKeySchema);
			}
		}
	}

	private static void StoreUnprocessedManifestKeys(NSDictionary source, KeySchemaBase targetInstance, HashSet<string> unprocessedManifestKeys)
	{
		if (unprocessedManifestKeys.Count == 0)
		{
			return;
		}

		// Re-reads each recorded name from source, so every name in the set must be a key of
		// source. The values are stored as ToManifestObject results rather than as NSObject.
		targetInstance.UnprocessedManifestKeys = unprocessedManifestKeys.Select(manifestKey => new KeyValuePair<string, object?>(manifestKey, source[manifestKey].ToManifestObject())).ToImmutableDictionary(kvp => kvp.Key, kvp => kvp.Value);
	}

	#region Deserialization Custom Value Transformers
	private static ImmutableArray<string>? ObjectToImmutableArrayOfStringTransformer(object? opaqueObject)
	{
		if (opaqueObject is not List<object> sourceList)
		{
			return null;
		}

		// Non-string entries are dropped, so an array of numbers gives an empty array, not null.
		return sourceList.OfType<string>().ToArray().ToImmutableArray();
	}

	private static Uri? ObjectToUriTransformer(object? opaqueObject)
	{
		if (opaqueObject is not string sourceString)
		{
			return null;
		}

		try
		{
			// Uri(string) accepts only absolute URIs, so a relative or malformed string throws
			// UriFormatException and the result is null.
			return new Uri(sourceString);
		}
		catch
		{
			// Ignored.
		}

		return null;
	}

	private static ImmutableArray<byte>? ObjectToImmutableArrayOfByte(object? opaqueObject)
	{
		// Anything other than a byte[] gives null.
		if (opaqueObject is not byte[] data)
		{
			return null;
		}

		return ImmutableArray.ToImmutableArray(data);
	}

	private static ImmutableArray<string>? ProfileCreatorAllowedFileTypesToAllowedFileExtensionsTransformer(object? allowedFileTypes)
	{
		// IEnumerable<object> accepts the List<object> that arrays become; non-string entries are
		// skipped.
		if (allowedFileTypes is not IEnumerable<object> allowedFileTypeList)
		{
			return null;
		}

		var fileExtensions = new List<string>();

		// All or nothing: one UTI without known extensions returns null for the whole list, so the
		// caller keeps the original key unprocessed.
		foreach (string utiString in allowedFileTypeList.OfType<string>())
		{
			if (UTIHelper.GetFileExtensions(utiString) is { } extensions)
			{
				fileExtensions.AddRange(extensions);
			}
			else
			{
				return null;
			}
		}

		// An empty total, such as an empty input list, also returns null.
		if (fileExtensions.Count() == 0)
		{
			return null;
		}

		return ImmutableArray.ToImmutableArray(fileExtensions);
	}
	
	private static KeySchema.DataTypes? ObjectToDataTypeTransformer(object? opaqueObject)
	{
		if (opaqueObject is not string sourceString)
		{
			return null;
		}

		// Unrecognised type names give null, leaving DataType unset.
		return sourceString switch {
			"boolean" => KeySchema.DataTypes.Boolean,
			"integer" => KeySchema.DataTypes.Integer,
			"real" => KeySchema.DataTypes.Real,
			"string" => KeySchema.DataTypes.String,
			"data" => KeySchema.DataTypes.Data,
			"date" => KeySchema.DataTypes.Date,
			"array" => KeySchema.DataTypes.Array,
			"dictionary" => KeySchema.DataTypes.Dictionary,
			_ => null
		};
	}
	
	private static KeySchema.RequirementType? ObjectToRequirementTypeTransformer(object? opaqueObject)
	{
		if (opaqueObject is not string sourceString)
		{
			return null;
		}

		// "always-nested" is folded into Always; any other string gives null.
		return sourceString switch {
			"always" => KeySchema.RequirementType.Always,
			"push" => KeySchema.RequirementType.Push,
			"always-nested" => KeySchema.RequirementType.Always,
			_ => null
		};
	}

	private static ImmutableArray<ImmutableArray<byte>>? AllowedDataSignaturesTransformer(object? allowedDataSignaturesObject)
	{
		if (allowedDataSignaturesObject is not List<object> allowedDataSignaturesArray)
		{
			return null;
		}

		// Entries that are not byte[] become null and are removed by OfType, so only converted
		// signatures remain.
		return allowedDataSignaturesArray.Select(bytes => {
			if (bytes is not byte[] signatureArray)
			{
				return default(ImmutableArray<byte>?);
			}
			return ImmutableArray.ToImmutableArray(signatureArray);
		}).OfType<ImmutableArray<byte>>().ToImmutableArray();
	}

	private static SupportedOSes AddTargetsToSupportedOSes(List<string> targetListStrings, SupportedOSes existingSupportedOSes)
	{
		if (existingSupportedOSes is SupportedOSes supportedOSes && supportedOSes[SupportedOSes.Models.macOS] is { } macOSSupportedOS)
		{
			// Only null channel flags are filled from the targets, and a flag already true or
			// false is kept. Example: DeviceChannel null, UserChannel false and targets ["system"]
			// give device true, user false.
			var supportsSystemChannel = macOSSupportedOS.DeviceChannel ?? targetListStrings.Contains("system");
			var supportsUserChannel = macOSSupportedOS.UserChannel ?? targetListStrings.Contains("user");

			// A new SupportedOS is built only when a flag changed, copying every other field.
			// Otherwise, or when there is no macOS entry, the input is returned as it is.
			if (supportsSystemChannel != macOSSupportedOS.DeviceChannel || supportsUserChannel != macOSSupportedOS.UserChannel)
			{
				var newMacOSSupportedOS = new SupportedOS(macOSSupportedOS.Introduced, macOSSupportedOS.Deprecated, macOSSupportedOS.Removed, supportsSystemChannel, supportsUserChannel, macOSSupportedOS.Supervised, macOSSupportedOS.RequiresDEP, macOSSupportedOS.UserApprovedMDM, macOSSupportedOS.AllowManualInstall, macOSSupportedOS.SharedIPad, macOSSupportedOS.UserEnrollment, macOSSupportedOS.AlwaysSkippable, macOSSupportedOS.Multiple);

				var newOSes = supportedOSes.AllSupportedOSes;
				newOSes[SupportedOSes.Models.macOS] = newMacOSSupportedOS;
				return new SupportedOSes(newOSes);
			}
		}

		return existingSupportedOSes;
	}
	
	private static Manifest.Categories? ObjectToManifestCategoryTransformer(object? opaqueObject)
	{
		if (opaqueObject is not string sourceString)
		{
			return null;
		}

		// Unknown category names give null.
		return sourceString switch {
			"root" => Manifest.Categories.Root,
			"system" => Manifest.Categories.System,
			"application" => Manifest.Categories.Application,
			_ => null
		};
	}

	private static ImmutableDictionary<string, object>? PrettyRangeListTransformer(object? prettyRangeListObject)
	{
		if (prettyRangeListObject is not Dictionary<string, object> prettyRangeListDictionary)
		{
			return null;
		}

		return prettyRangeListDictionary.ToImmutableDictionary(kvp => kvp.Key, kvp => kvp.Value);
	}

	private static ImmutableArray<object>? SuggestionsTransformer(object? suggestionsObject)
	{
		if (suggestionsObject is not List<object> suggestionsArray)
		{
			return null;
		}

		return suggestionsArray.ToArray().ToImmutableArray();
	}
	#endregion

	#region Segment Handling
	private static Tuple<Dictionary<string, List<string>>, List<string>> ConvertSegmentedSubkeys(List<Dictionary<string, object>> segmentKeys)
	{
		// Produces the two inputs InstantiateGroups expects: group name to key names, and the
		// group names in pruned order. If two groups end up with the same name, the later key list
		// wins in the dictionary while the name appears twice in the order.
		var outputGroups = PruneGroups(CombineSegments(segmentKeys));

		var newGroupsDictionary = new Dictionary<string, List<string>>();

		foreach (var group in outputGroups)
		{
			newGroupsDictionary[group.GroupName] = group.GroupKeys;
		}

		return new Tuple<Dictionary<string, List<string>>, List<string>>(newGroupsDictionary, outputGroups.Select(group => group.GroupName).ToList());
	}

	private static List<SegmentGroup> CombineSegments(List<Dictionary<string, object>> segmentKeys)
	{
		var outputGroups = new List<SegmentGroup>();

		foreach (var segmentKey in segmentKeys)
		{
			if (segmentKey.TryGetValue("pfm_segments", out var pfmSegmentsValue))
			{
				if (pfmSegmentsValue is Dictionary<string, object> pfmSegments)
				{
					// Creates one SegmentGroup per segment name. It follows pfm_range_list_titles
					// when that is an array, otherwise alphabetical order.
					List<string> sortedSegments;
					if (segmentKey.TryGetValue("pfm_range_list_titles", out var pfmRangeListTitlesValue))
					{
						if (pfmRangeListTitlesValue is List<object> pfmRangeListTitles)
						{
							sortedSegments = pfmRangeListTitles.OfType<string>().ToList();
						}
						else
						{
							sortedSegments = pfmSegments.Keys.OrderBy(key => key).ToList(); // Missing pfm_range_list_titles array.
						}
					}
					else
					{
						sortedSegments = pfmSegments.Keys.OrderBy(key => key).ToList(); // Missing pfm_range_list_titles array.
					}

					// The control's own name lets PruneGroups find the group that contains this
					// control; when missing, it becomes an empty string.
					string originalControlName;
					if (segmentKey.TryGetValue("pfm_name", out var pfmNameValue))
					{
						if (pfmNameValue is string pfmName)
						{
							originalControlName = pfmName;
						}
						else
						{
							originalControlName = ""; // Missing pfm_name string.
						}
					}
					else
					{
						originalControlName = ""; // Missing pfm_name string.
					}

					foreach (var groupName in sortedSegments)
					{
						// Titles with no matching segment, and segments whose value is not an
						// array, produce no group.
						if (pfmSegments.TryGetValue(groupName, out var unknownKeysObject))
						{
							if (unknownKeysObject is List<object> keyList)
							{
								var groupKeys = keyList.OfType<string>().ToList();
								var newGroup = new SegmentGroup() {
									GroupName = groupName,
									GroupKeys = groupKeys,
									OriginalControlName = originalControlName
								};

								outputGroups.Add(newGroup);
							}
						}
					}
				}
			}
		}

		return outputGroups;
	}

	private static List<SegmentGroup> PruneGroups(List<SegmentGroup> groups)
	{
		// Nests segment groups: when a group's keys contain another group's control name, that
		// child is moved right after the parent. The child's keys are removed from the parent, and
		// its name gets the parent's name as a prefix.
		var outputGroups = groups.ToList();
		var toBeWrittenBackGroups = new List<Tuple<SegmentGroup, string>>();

		// Walking candidate children from last to first makes each insertion after the parent
		// restore their original order. C2 is inserted first, giving [P, C2]; then C1, giving [P,
		// C1, C2].
		foreach (var localGroup in groups.AsEnumerable().Reverse())
		{
			foreach (var searchGroup in groups)
			{
				if (searchGroup == localGroup)
				{
					continue;
				}

				if (searchGroup.GroupKeys.Contains(localGroup.OriginalControlName))
				{
					// The control name is removed only after both loops, so sibling groups from
					// the same control still find it in the parent's keys.
					toBeWrittenBackGroups.Add(new Tuple<SegmentGroup, string>(searchGroup, localGroup.OriginalControlName));

					foreach (var localGroupVariant in localGroup.GroupKeys)
					{
						if (searchGroup.GroupKeys.Contains(localGroupVariant))
						{
							searchGroup.GroupKeys.Remove(localGroupVariant);
						}
					}

					// Prevents a second prefix when a group is matched again; e.g. "Manual" under
					// "Network" becomes "Network Manual" once.
					if (!localGroup.GroupName.StartsWith(searchGroup.GroupName + " ") && localGroup.GroupName != searchGroup.GroupName)
					{
						localGroup.GroupName = searchGroup.GroupName + " " + localGroup.GroupName;
					}
					outputGroups.Remove(localGroup);
					var searchGroupIndex = outputGroups.IndexOf(searchGroup);
					outputGroups.Insert(searchGroupIndex + 1, localGroup);
				}
			}
		}

		foreach (var toBeWrittenBack in toBeWrittenBackGroups)
		{
			if (toBeWrittenBack.Item1.GroupKeys.Contains(toBeWrittenBack.Item2))
			{
				toBeWrittenBack.Item1.GroupKeys.Remove(toBeWrittenBack.Item2);
			}
		}

		// Parents left without keys are dropped. Network [Proxy, Host] plus Manual from control
		// Proxy with [Host] yields only "Network Manual" [Host].
		outputGroups = outputGroups.Where(group => group.GroupKeys.Count() > 0).ToList();

		return outputGroups;
	}
	#endregion
}
