/*
 * Turns a Manifest and its nested KeySchema tree into a PFM-style dictionary of string keys and
 * object values. SerializeToDictionary fills one result dictionary in a fixed order: base keys,
 * extension base keys, manifest keys, extension manifest keys, recursive subkeys, then preserved
 * unmodelled keys. SerializeSubkey repeats the same order for each subkey and recurses through
 * SerializeSubkeys for nested subkeys. Most writers go through SerializeManifestKey, which skips
 * nulls and never replaces an existing key, so the first writer of a key wins. The ProfileCreator
 * writers, the range-list helper and the preserved-key pass assign by indexer instead, so they
 * replace earlier values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.Serialization.Vocabularies;

// ReSharper disable PossibleMultipleEnumeration

namespace NORSANEX.Manifests.Serialization;

internal static class PFMSerializer
{
    #region Serialization

        /// <summary>
        /// The PFMExtensions flags choose which extra key families are written, and the call order
        /// sets which writer wins on a shared key. For example, with PFMX and cydaTra both set,
        /// PFMX writes pfmx_supported_oses first and the cydaTra writer leaves it alone. The
        /// manifest itself is passed as the last argument of SerializeSubkeys, so subkeys at every
        /// depth can reach manifest-level data.
        /// </summary>
        internal static Dictionary<string, object> SerializeToDictionary(Manifest manifest, PFMExtensions extensions)
        {
            var result = new Dictionary<string, object>();

            // Base keys go first, so pfm_title and pfm_description here can't be replaced by a
            // later SerializeManifestKey call.
            SerializeBase(manifest, result);

            if (extensions.HasFlag(PFMExtensions.PFMX))
            {
                // At manifest level there is no parent, so supported OSes are serialized without a
                // parent to compare against.
                SerializeBasePFMX(manifest, result, null);
            }

            if (extensions.HasFlag(PFMExtensions.cydaTra))
            {
                SerializeBaseCydaTra(manifest, result, null);
            }

            if (extensions.HasFlag(PFMExtensions.ProfileCreator))
            {
                SerializeBaseProfileCreator(manifest, result, null);
            }

            SerializeManifestPFM(manifest, result, extensions);

            if (extensions.HasFlag(PFMExtensions.cydaTra))
            {
                SerializeManifestCydaTra(manifest, result);
            }

            if (extensions.HasFlag(PFMExtensions.ProfileCreator))
            {
                SerializeManifestProfileCreator(manifest, result);
            }

            // Subkeys are serialized before unprocessed keys, so a preserved pfm_subkeys entry
            // would replace the generated list.
            SerializeSubkeys(manifest, result, null, extensions, manifest);

            // Runs last and writes by indexer, so preserved keys replace any modelled value with
            // the same name.
            AddUnprocessedManifestKeys(manifest, result, extensions, manifestLevel: true);

            return result;
        }

        #region Base composition serialization

        private static void SerializeBase(KeySchemaBase sourceInstance, Dictionary<string, object> target)
        {
            SerializeManifestKey<string>("pfm_description", sourceInstance.Description, target);
            SerializeManifestKey<string>("pfm_title", sourceInstance.Title, target);
        }

        /// <summary>
        /// Writes the PFMX comment and supported OSes. The parent's SupportedOSes is passed along
        /// with the instance's own, so the serialized form can be built relative to the parent.
        /// </summary>
        private static void SerializeBasePFMX(KeySchemaBase sourceInstance, Dictionary<string, object> target, KeySchemaBase? sourceParent)
        {
            SerializeManifestKey<string>("pfmx_comment", sourceInstance.Comment, target);

            Dictionary<string, object>? pfmxSerialized = null;
            SupportedOSes? sourceSupportedOSes = sourceInstance.SupportedOSes;
            if (sourceSupportedOSes != null)
            {
                pfmxSerialized = PFMSupportedOSesSerialization.SerializeToPFMXDictionary(sourceSupportedOSes, sourceParent?.SupportedOSes);
            }
            SerializeManifestKey("pfmx_supported_oses", pfmxSerialized, target);
        }

        /// <summary>
        /// cydaTra keeps documentation URLs as strings through AbsoluteUriWithoutAddingSlash, where
        /// the ProfileCreator writer stores the Uri object itself.
        /// </summary>
        private static void SerializeBaseCydaTra(KeySchemaBase sourceInstance, Dictionary<string, object> target, KeySchemaBase? sourceParent)
        {
            SerializeManifestKey<string?>("pfm_cydatra_documentation_url", sourceInstance.DocumentationUri?.AbsoluteUriWithoutAddingSlash(), target);
            SerializeManifestKey<string>("pfm_cydatra_note", sourceInstance.Note, target);

            Dictionary<string, object>? pfmxSerialized = null;
            // When PFMX has already written pfmx_supported_oses, the second serialization is
            // skipped. pfmxSerialized then stays null, and the following call does nothing.
            if (!target.ContainsKey("pfmx_supported_oses"))
            {
                SupportedOSes? sourceSupportedOSes = sourceInstance.SupportedOSes;
                if (sourceSupportedOSes != null)
                {
                    pfmxSerialized = PFMSupportedOSesSerialization.SerializeToPFMXDictionary(sourceSupportedOSes, sourceParent?.SupportedOSes);
                }
            }
            
            SerializeManifestKey("pfmx_supported_oses", pfmxSerialized, target);
        }

        /// <summary>
        /// The manifest argument is null when this is called for the manifest itself, so the
        /// manifest's SupportedOSes is only used as a reference when serializing subkeys.
        /// </summary>
        private static void SerializeBaseProfileCreator(KeySchemaBase sourceInstance, Dictionary<string, object> target, Manifest? manifest)
        {
            SerializeManifestKey<Uri>("pfm_documentation_url", sourceInstance.DocumentationUri, target);
            SerializeManifestKey<string>("pfm_note", sourceInstance.Note, target);

            // A null SupportedOSes, or a null result from SerializeToProfileCreator, adds nothing.
            if (sourceInstance.SupportedOSes is { } supportedOSes)
            {
                Dictionary<string, object>? serializedAsProfileCreator = 
                    PFMSupportedOSesSerialization.SerializeToProfileCreator(supportedOSes, manifest?.SupportedOSes);
                if (serializedAsProfileCreator != null)
                {
                    foreach (KeyValuePair<string, object> subitem in serializedAsProfileCreator)
                    {
                        // The indexer replaces any value already written under the same key,
                        // unlike SerializeManifestKey.
                        target[subitem.Key] = subitem.Value;
                    }
                }
            }
        }
        
        #endregion Base composition serialization

        #region Manifest (only level) serialization

        /// <summary>
        /// Writes the keys that belong only to the manifest level. pfm_targets is written only when
        /// macOS support is present and at least one of its channels is explicitly true.
        /// </summary>
        private static void SerializeManifestPFM(Manifest sourceInstance, Dictionary<string, object> target, PFMExtensions extensions)
        {
            if (extensions.HasFlag(PFMExtensions.ProfileCreator) || 
                (!extensions.HasFlag(PFMExtensions.PFMX) && !extensions.HasFlag(PFMExtensions.cydaTra)))
            {
                // If ProfileCreator is specified or no other extensions are specified, emit pfm_targets
                // This is for backward compatibility with older PFM specification and ProfileCreator, where pfm_targets was required for root domains
                if (sourceInstance.SupportedOSes is { } supportedOSes && supportedOSes.AllSupportedOSes.TryGetValue(SupportedOSes.Models.macOS, out SupportedOS? macSupportedOSes))
                {
                    // Example: DeviceChannel true and UserChannel null gives ["system"]. Both true
                    // gives ["system", "user"]. Both false or null leaves targetValue empty, so
                    // pfm_targets is not written.
                    List<string> targetValue = [];
                    if (macSupportedOSes.DeviceChannel == true)
                    {
                        targetValue.Add("system");
                    }

                    if (macSupportedOSes.UserChannel == true)
                    {
                        targetValue.Add("user");
                    }

                    if (targetValue.Count > 0)
                    {
                        SerializeManifestKey("pfm_targets", targetValue, target);
                    }
                }
            }
            
            SerializeManifestKey<string>("pfm_domain", sourceInstance.Domain, target);
            // The format version is always written as the double 1.0, whatever the manifest holds.
            SerializeManifestKey<double>("pfm_format_version", 1, target);
            SerializeManifestKey<double?>("pfm_version", sourceInstance.Version, target);
        }

        /// <summary>
        /// Writes the cydaTra manifest-level keys. Nulls are skipped like everywhere else, so only
        /// the properties that are set appear.
        /// </summary>
        private static void SerializeManifestCydaTra(Manifest sourceInstance, Dictionary<string, object> target)
        {
            SerializeManifestKey("pfm_cydatra_app_url", sourceInstance.AppUri?.AbsoluteUriWithoutAddingSlash(), target);
            SerializeManifestKey("pfm_cydatra_file_based_payload", sourceInstance.FileBasedPayload, target);
            SerializeManifestKey("pfm_cydatra_icon", sourceInstance.Icon, target);
            SerializeManifestKey("pfm_cydatra_icon_is_template", sourceInstance.IconIsTemplate, target);
            SerializeManifestKey("pfm_cydatra_interpreted", sourceInstance.Interpreted, target);
            SerializeManifestKey("pfm_cydatra_last_modification", sourceInstance.LastModification, target);
            SerializeManifestKey("pfm_cydatra_participating_bundle_ids", sourceInstance.ParticipatingBundleIDs, target);
            SerializeManifestKey("pfm_cydatra_payload_file_data_subkey", sourceInstance.PayloadFileDataSubkeyName, target);
            SerializeManifestKey("pfm_cydatra_payload_file_name_subkey", sourceInstance.PayloadFileNameSubkeyName, target);
            SerializeManifestKey("pfm_cydatra_sort_priority", sourceInstance.SortPriority, target);

            // Categories without a case here, or a null category, leave pfm_cydatra_category
            // unset.
            switch (sourceInstance.Category)
            {
                case Manifest.Categories.Application:
                    SerializeManifestKey<string>("pfm_cydatra_category", "application", target);
                    break;
                case Manifest.Categories.Root:
                    SerializeManifestKey<string>("pfm_cydatra_category", "root", target);
                    break;
                case Manifest.Categories.System:
                    SerializeManifestKey<string>("pfm_cydatra_category", "system", target);
                    break;
            }
            
            if (sourceInstance.Groups is { } sourceInstanceGroups)
            {
                // Maps each group title to the names of its schemas. ToDictionary throws on a
                // repeated title, so group titles must be unique here.
                Dictionary<string, IEnumerable<string>> groupsSerialized = sourceInstanceGroups.ToDictionary(group => group.Title,
                    group => group.KeySchemas.Select(schema => schema.Name));
                SerializeManifestKey("pfm_cydatra_groups", groupsSerialized, target);

                // The dictionary keeps no order, so the order of the group titles is written
                // separately as its own key.
                IEnumerable<string> groupsOrder = sourceInstanceGroups.Select(group => group.Title);
                SerializeManifestKey("pfm_cydatra_groups_order", groupsOrder, target);
            }
        }

        /// <summary>
        /// Same sources as the cydaTra app URL, icon and last modification, written under the
        /// ProfileCreator key names.
        /// </summary>
        private static void SerializeManifestProfileCreator(Manifest sourceInstance, Dictionary<string, object> target)
        {
            SerializeManifestKey("pfm_app_url", sourceInstance.AppUri?.AbsoluteUriWithoutAddingSlash(), target);
            SerializeManifestKey("pfm_icon", sourceInstance.Icon, target);
            SerializeManifestKey("pfm_last_modified", sourceInstance.LastModification, target);
        }

        #endregion Manifest (only level) serialization

        #region Subkey ("setting") serialization

        /// <summary>
        /// A null subkey list writes nothing. Each child gets sourceInstance as its parent, so
        /// nested PFMX and cydaTra supported-OS output is built relative to the direct parent.
        /// </summary>
        private static void SerializeSubkeys(KeySchemaBase sourceInstance, Dictionary<string, object> target, KeySchemaBase? sourceParent, PFMExtensions extensions, Manifest manifest)
        {
            ImmutableList<KeySchema>? sourceSubkeys = sourceInstance.Subkeys;
            if (sourceSubkeys == null)
            {
                return;
            }

            List<object> subkeysPFM = new();
            foreach (KeySchema subkey in sourceSubkeys)
            {
                // Each child dictionary is built in full, including its own nested subkeys, before
                // the next sibling, so the output keeps the source order depth-first.
                subkeysPFM.Add(SerializeSubkey(subkey, sourceInstance, extensions, manifest));
            }

            // An empty but non-null subkey list also leaves pfm_subkeys unset.
            if (subkeysPFM.Count > 0)
            {
                SerializeManifestKey("pfm_subkeys", subkeysPFM, target);
            }
        }

        /// <summary>
        /// Builds one subkey dictionary in the same order as SerializeToDictionary, so the
        /// first-writer-wins rules are the same at every level. The ProfileCreator base writer
        /// receives the root manifest instead of the direct parent.
        /// </summary>
        private static Dictionary<string, object> SerializeSubkey(KeySchema source, KeySchemaBase sourceParent, PFMExtensions extensions, Manifest manifest)
        {
            Dictionary<string, object> target = new();
            
            SerializeBase(source, target);

            if (extensions.HasFlag(PFMExtensions.PFMX))
            {
                SerializeBasePFMX(source, target, sourceParent);
            }

            if (extensions.HasFlag(PFMExtensions.cydaTra))
            {
                SerializeBaseCydaTra(source, target, sourceParent);
            }

            if (extensions.HasFlag(PFMExtensions.ProfileCreator))
            {
                SerializeBaseProfileCreator(source, target, manifest);
            }
            
            SerializeSubkeyPFM(source, target, extensions);

            if (extensions.HasFlag(PFMExtensions.cydaTra))
            {
                SerializeSubkeyCydaTra(source, target);
            }

            if (extensions.HasFlag(PFMExtensions.ProfileCreator))
            {
                SerializeSubkeyProfileCreator(source, target);
            }

            // The recursion ends at a schema whose Subkeys is null or empty.
            SerializeSubkeys(source, target, sourceParent, extensions, manifest);

            // manifestLevel false makes the preserved-key filter check the subkey-level key sets.
            AddUnprocessedManifestKeys(source, target, extensions, manifestLevel: false);

            return target;
        }
        
        /// <summary>
        /// SerializeConditionals splits the schema's conditionals into two lists, written as
        /// pfm_conditionals and pfm_exclude. A null list omits its key.
        /// </summary>
        private static void SerializeSubkeyPFM(KeySchema sourceInstance, Dictionary<string, object> target, PFMExtensions extensions)
        {
            (List<object>? conditionals, List<object>? exclude) = PFMConditionalSerialization.SerializeConditionals(sourceInstance.Conditionals, extensions);
            
            SerializeManifestKey("pfm_conditionals", conditionals, target);
            SerializeManifestKey<object>("pfm_default", sourceInstance.DefaultValue, target);
            SerializeManifestKey("pfm_format", sourceInstance.Format, target);
            
            SerializeManifestKey("pfm_exclude", exclude, target);
            
            SerializeManifestKey("pfm_name", sourceInstance.Name, target);
            SerializeManifestKey("pfm_range_list", sourceInstance.RangeList, target);
            SerializeManifestKey<object>("pfm_range_max", sourceInstance.RangeMax, target);
            SerializeManifestKey<object>("pfm_range_min", sourceInstance.RangeMin, target);
            SerializeManifestKey("pfm_repetition_max", sourceInstance.RepetitionMax, target);
            SerializeManifestKey("pfm_repetition_min", sourceInstance.RepetitionMin, target);
            // The transformers return null for values they don't map, and SerializeManifestKey
            // then omits the key. For example, a requirement other than Always or Push writes no
            // pfm_require.
            SerializeManifestKey("pfm_require", RequirementToStringTransformer(sourceInstance.Requirement), target);
            SerializeManifestKey("pfm_type", ValueTypeToStringTransformer(sourceInstance.DataType), target);
        }

        /// <summary>
        /// Each cydaTra subkey property is copied under its prefixed key name, and only non-null
        /// values are written.
        /// </summary>
        private static void SerializeSubkeyCydaTra(KeySchema sourceInstance, Dictionary<string, object> target)
        {
            SerializeManifestKey("pfm_cydatra_allowed_data_signatures", sourceInstance.AllowedDataSignatures, target);
            SerializeManifestKey("pfm_cydatra_allowed_file_extensions", sourceInstance.AllowedFileExtensions, target);
            SerializeManifestKey("pfm_cydatra_control_type", sourceInstance.ControlType, target);
            SerializeManifestKey("pfm_cydatra_ghost_key", sourceInstance.Ghost, target);
            SerializeManifestKey("pfm_cydatra_indentation_level", sourceInstance.IndentationLevel, target);
            SerializeManifestKey("pfm_cydatra_payload_reference", sourceInstance.PayloadReference, target);
            SerializeManifestKey("pfm_cydatra_pretty_range_list", sourceInstance.PrettyRangeList, target);
            SerializeManifestKey("pfm_cydatra_sensitive", sourceInstance.Sensitive, target);
            SerializeManifestKey("pfm_cydatra_sorting_index", sourceInstance.SortingIndex, target);
            SerializeManifestKey("pfm_cydatra_suggestions", sourceInstance.Suggestions, target);
            SerializeManifestKey("pfm_cydatra_type_adapter", sourceInstance.TypeAdapter, target);
            SerializeManifestKey("pfm_cydatra_user_editable", sourceInstance.UserEditable, target);
            SerializeManifestKey("pfm_cydatra_user_visible", sourceInstance.UserVisible, target);
            SerializeManifestKey("pfm_cydatra_value_placeholder", sourceInstance.ValuePlaceholder, target);
            SerializeManifestKey("pfm_cydatra_write_empty", sourceInstance.WriteEmpty, target);
        }

        /// <summary>
        /// Builds the ProfileCreator form of a subkey from cydaTra-style data: file extensions
        /// become file types, the control type and data type give pfm_type_input and
        /// pfm_value_processor, and suggestions can become a range list.
        /// </summary>
        private static void SerializeSubkeyProfileCreator(KeySchema sourceInstance, Dictionary<string, object> target)
        {
            if (sourceInstance.AllowedFileExtensions is { } allowedFileExtensions)
            {
                // Extensions that GetUTI can't map come back null and are dropped by OfType.
                // Repeated UTIs collapse to one, and the rest are sorted with the default string
                // comparer. A non-null but empty extension list still writes an empty list.
                List<string> allowedFileTypes = allowedFileExtensions
                    .Select(extension => extension.GetUTI())
                    .OfType<string>().Distinct()
                    .OrderBy(uti => uti).ToList();
                SerializeManifestKey("pfm_allowed_file_types", allowedFileTypes, target);
            }
            
            string? typeInput = null;
            string? valueProcessor = null;

            // Any combination that no case matches leaves both typeInput and valueProcessor null,
            // so neither key is written.
            switch (sourceInstance.ControlType)
            {
                // A boolean control is marked as boolean input only when the value itself is
                // stored as an integer.
                case "boolean" when sourceInstance.DataType == KeySchema.DataTypes.Integer:
                    typeInput = "boolean";
                    break;
                case "string":
                {
                    switch (sourceInstance.DataType)
                    {
                        // A string control over data picks its processor from TypeAdapter. No
                        // adapter means base64 text, and the hex adapter means hex text.
                        case KeySchema.DataTypes.Data when sourceInstance.TypeAdapter == null:
                            typeInput = "string";
                            valueProcessor = "base642data";
                            break;
                        case KeySchema.DataTypes.Data when sourceInstance.TypeAdapter == "data-to-hex-string":
                            typeInput = "string";
                            valueProcessor = "hex2data";
                            break;
                        case KeySchema.DataTypes.Array when sourceInstance.TypeAdapter == "oid-and-value-arrays-to-x500-name":
                            typeInput = "string";
                            valueProcessor = "x5002subjectArray";
                            break;
                    }
                    break;
                }
            }

            // Runs before the keys below, and writes by indexer, so its range-list values replace
            // anything already under those names.
            PopulateProfileCreatorRangeListRelated(sourceInstance, target);
            
            // ProfileCreator's pfm_excluded is taken from the Ghost flag.
            SerializeManifestKey("pfm_excluded", sourceInstance.Ghost, target);
            SerializeManifestKey("pfm_sensitive", sourceInstance.Sensitive, target);
            SerializeManifestKey("pfm_type_input", typeInput, target);
            SerializeManifestKey("pfm_value_placeholder", sourceInstance.ValuePlaceholder, target);
            SerializeManifestKey("pfm_value_processor", valueProcessor, target);
        }

        #endregion Subkey ("setting") serialization

        #region Other

        /// <summary>
        /// Re-emits keys that were read but not modelled, filtered by prefix. pfmx_ keys are kept
        /// only with PFMX, and pfm_cydatra_ keys only with cydaTra. Known ProfileCreator keys are
        /// kept only with ProfileCreator. Anything else is kept when it is a known PFM key for this
        /// level, or when Unknown is set.
        /// </summary>
        private static void AddUnprocessedManifestKeys(KeySchemaBase sourceInstance, Dictionary<string, object> target, PFMExtensions extensions, bool manifestLevel)
        {
            if (sourceInstance.UnprocessedManifestKeys == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> keyValuePair in sourceInstance.UnprocessedManifestKeys)
            {
                bool include;
                // Prefix checks run before the ProfileCreator set lookup, so a pfmx_ or
                // pfm_cydatra_ key is always decided by its own flag.
                if (keyValuePair.Key.StartsWith("pfmx_"))
                {
                    include = extensions.HasFlag(PFMExtensions.PFMX);
                }
                else if (keyValuePair.Key.StartsWith("pfm_cydatra_"))
                {
                    include = extensions.HasFlag(PFMExtensions.cydaTra);
                }
                else if (manifestLevel && ProfileCreatorPFM.ManifestLevelKeys.Contains(keyValuePair.Key) || 
                         !manifestLevel && ProfileCreatorPFM.SubkeyLevelKeys.Contains(keyValuePair.Key))
                {
                    include = extensions.HasFlag(PFMExtensions.ProfileCreator);
                }
                else
                {
                    // && binds tighter than ||. Example: at subkey level, a key in neither PFM set
                    // is kept only when the Unknown flag is set.
                    include = manifestLevel && PFM.ManifestLevelKeys.Contains(keyValuePair.Key) || 
                              !manifestLevel && PFM.SubkeyLevelKeys.Contains(keyValuePair.Key) ||
                              extensions.HasFlag(PFMExtensions.Unknown);
                }

                if (!include)
                {
                    continue;
                }
                
                // Indexer assignment replaces a value the modelled serializers already wrote under
                // the same name.
                target[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        /// <summary>
        /// Central writer for most keys. A null value writes nothing, and so does a null
        /// Nullable&lt;T&gt;. An existing key is never replaced, so the first call for a name wins
        /// and later ones are silently dropped.
        /// </summary>
        private static void SerializeManifestKey<T>(string keyName, T sourceValue, Dictionary<string, object> target, Func<T, object>? manifestKeyTransformer = null)
        {
            if (sourceValue == null)
            {
                return;
            }

            object serializedValue;
            if (manifestKeyTransformer != null)
            {
                serializedValue = manifestKeyTransformer(sourceValue);
            }
            else
            {
                serializedValue = sourceValue;
            }

            // Example: SerializeBase writes pfm_title "A" first, and a later call with pfm_title
            // "B" leaves "A" in place.
            if (!target.ContainsKey(keyName))
            {
                target.Add(keyName, serializedValue);
            }
        }

        /// <summary>
        /// Maps the data type to its PFM type string. A null or unlisted value gives null, which
        /// makes the caller omit pfm_type.
        /// </summary>
        private static object? ValueTypeToStringTransformer(KeySchema.DataTypes? valueType)
        {
            return valueType switch
            {
                KeySchema.DataTypes.Boolean => "boolean",
                KeySchema.DataTypes.Integer => "integer",
                KeySchema.DataTypes.Real => "real",
                KeySchema.DataTypes.String => "string",
                KeySchema.DataTypes.Data => "data",
                KeySchema.DataTypes.Date => "date",
                KeySchema.DataTypes.Array => "array",
                KeySchema.DataTypes.Dictionary => "dictionary",
                _ => null
            };
        }

        /// <summary>
        /// Only Always and Push have PFM strings. Every other value, including null, gives null.
        /// </summary>
        private static object? RequirementToStringTransformer(KeySchema.RequirementType? requirement)
        {
            return requirement switch
            {
                KeySchema.RequirementType.Always => "always",
                KeySchema.RequirementType.Push => "push",
                _ => null
            };
        }
        
        /// <summary>
        /// With a range list, writes pfm_range_list_titles from PrettyRangeList. Without one,
        /// writes Suggestions as an open range list. A missing PrettyRangeList or DataType writes
        /// nothing.
        /// </summary>
        private static void PopulateProfileCreatorRangeListRelated(KeySchema keySchema, Dictionary<string, object> targetDictionary)
        {
            if (keySchema.RangeList != null)
            {
                if (keySchema.PrettyRangeList == null)
                {
                    return;
                }

                if (keySchema.DataType is not { } dataType)
                {
                    return;
                }
                
                List<object> rangeListTitles = new();
                // Each item is turned into the string form for its data type and looked up in
                // PrettyRangeList. Items with no string form or no entry add no title.
                foreach (object rangeListItem in keySchema.RangeList.Value)
                {
                    string? stringRepresentationOrNull = PFMSerialization.StringRepresentationForRangeListItem(rangeListItem, dataType);
                    if (stringRepresentationOrNull != null && keySchema.PrettyRangeList.TryGetValue(stringRepresentationOrNull, out object? prettyValue))
                    {
                        rangeListTitles.Add(prettyValue);
                    }
                }

                // When no item has a title, pfm_range_list_titles is left unset.
                if (rangeListTitles.Count > 0)
                {
                    targetDictionary["pfm_range_list_titles"] = rangeListTitles;
                }
            }
            else if (keySchema.Suggestions != null)
            {
                // This branch runs only when RangeList is null, so SerializeSubkeyPFM wrote no
                // pfm_range_list. The suggestions become the list, and custom values are allowed.
                targetDictionary["pfm_range_list"] = keySchema.Suggestions;
                targetDictionary["pfm_range_list_allow_custom_value"] = true;
            }
        }

        #endregion Other
        
    #endregion Serialization
}
