#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using NORSANEX.Manifests.Serialization;

namespace NORSANEX.Manifests
{
	public class ThirdPartyManifest
	{
		// MARK: - Static Methods / Convert Third Party Manifests To cydaTra Preference Manifests
		public static bool ContainsThirdPartyExtendedMarkers(Dictionary<string, object> manifest)
		{
			if (manifest.Keys.ToList() is List<string> pfmKeys)
			{
				if (pfmKeys.Where(key => GlobalConstants.ThirdPartyExtendedPFMMarkers.Contains(key)).Count() > 0)
				{
					return true;
				}
			}

			return false;
		}
		
		public static Dictionary<string, object> ConvertToCydaTra(Dictionary<string, object> manifest)
		{
			Dictionary<string, object> manifestItems = new Dictionary<string, object>();
				
			foreach ((string key, object value) in manifest)
			{
				switch (key)
				{
					case "pfm_app_url":
						if (value is not string pfmAppUrl) { continue; }
						manifestItems["pfm_cydatra_app_url"] = pfmAppUrl;
						break;

					case "pfm_icon":
						if (value is not byte[] pfmIcon) { continue; }
						manifestItems["pfm_cydatra_icon"] = pfmIcon;
						break;

					case "pfm_domain":
						if (value is not string pfmDomain) { continue; }
						// The third-party name for the general configuration domain is rewritten
						// to the native one. Every other domain passes through as is.
						if (pfmDomain == GlobalConstants.GeneralConfigurationThirdPartyDomainString)
						{
							manifestItems["pfm_domain"] = GlobalConstants.GeneralConfigurationDomainString;
						}
						else
						{
							manifestItems["pfm_domain"] = pfmDomain;
						}
						break;
						
					case "pfm_last_modified":
						if (value is not DateTime pfmLastModified) { continue; }
						manifestItems["pfm_cydatra_last_modification"] = pfmLastModified;
						break;
						
					case "pfm_description_reference":
						// An explicit pfm_description always wins over the reference, whatever
						// order the keys are visited in.
						if (manifest.ContainsKey("pfm_description")) { continue; }
						if (value is not string pfmDescriptionReference) { continue; }
						manifestItems["pfm_description"] = pfmDescriptionReference;
						break;
						
					case "pfm_documentation_url":
						if (value is not string pfmDocumentationUrl) { continue; }
						manifestItems["pfm_cydatra_documentation_url"] = pfmDocumentationUrl;
						break;
						
					case "pfm_note":
						if (value is not string pfmNote) { continue; }
						manifestItems["pfm_cydatra_note"] = pfmNote;
						break;
						
					case "pfm_subkeys":
						// This case will be handled specifically after looping through all keys
						break;
						
					default:
						if (GlobalConstants.ApplePFMPayloadVocabulary.Contains(key) ||
							GlobalConstants.cydaTraExtendedPFMPayloadVocabulary.Contains(key))
						{
							// Keys that are not mapped above are copied only if they belong to one
							// of the known vocabularies. Unknown keys are dropped.
							manifestItems[key] = value;
						}
						break;
				}
			}

			// Deserialize our Supported OSes
			SupportedOSes topLevelSupportedOSes = PFMSupportedOSesSerialization.DeserializeFromProfileCreator(manifest, null);
			// The top-level supported-OS data is passed down as the parent to every subkey, even
			// when it is null.
			if (topLevelSupportedOSes is not null)
			{
				// Only write out supported OSes if we haven't already specified them
				SupportedOSes supportedOSes = topLevelSupportedOSes;
				// Skips the write if a pfmx_supported_oses entry was already copied from the
				// vocabulary pass, so an explicit value is never overwritten.
				if (!manifestItems.ContainsKey("pfmx_supported_oses"))
				{
					manifestItems["pfmx_supported_oses"] = PFMSupportedOSesSerialization.SerializeToPFMXDictionary(
						modelInstance: supportedOSes,
						rootLevel: false
					);
				}
			}
			
			// Now separately handle our subkeys since those require a bit more work to convert into cydaTra Profile Editor compatible controls
			if (manifest.TryGetValue("pfm_subkeys", out object pfmSubkeys))
			{
				if (pfmSubkeys is List<object> subkeys)
				{
					// Copy base list contents for use later
					List<object> modifiedSubkeys = subkeys.ToList();
					
					// Top-level subkeys that carry pfm_segments are taken out of the normal subkey
					// conversion and turned into groups instead.
					List<Dictionary<string, object>> segmentKeys = subkeys.OfType<Dictionary<string, object>>().Where(subkey => subkey.ContainsKey("pfm_segments")).ToList();
					if (segmentKeys.Count() > 0)
					{
						foreach (Dictionary<string, object> segmentKey in segmentKeys)
						{
							// Remove our top-level segment keys from the list of subkeys
							modifiedSubkeys.Remove(segmentKey);
						}
						
						var segmentGroups = ConvertSegmentedSubkeys(segmentKeys.OfType<object>().ToList());
						
						// The group order is written only when at least one group survives
						// pruning, so pfm_cydatra_groups_order never appears without
						// pfm_cydatra_groups.
						if (segmentGroups.Item1.Count() > 0)
						{
							// Top-level key
							manifestItems["pfm_cydatra_groups"] = segmentGroups.Item1;
							if (segmentGroups.Item2.Count() > 0)
							{
								// Sub-key
								manifestItems["pfm_cydatra_groups_order"] = segmentGroups.Item2;
							}
						}
					}

					// Now convert the rest of our subkeys
					List<object> convertedSubkeys = ConvertSubkeysToCydaTra(modifiedSubkeys, topLevelSupportedOSes);
					// Written whenever pfm_subkeys is a list, even when it becomes empty after the
					// segment keys are removed.
					manifestItems["pfm_subkeys"] = convertedSubkeys;
				}
			}
			
			return manifestItems;
		}

		private static List<object> ConvertSubkeysToCydaTra(List<object> subkeys, SupportedOSes parentSupportedOSes)
		{
			List<object> convertedSubkeys = new List<object>();
			
			foreach (var subkey in subkeys)
			{
				if (subkey is Dictionary<string, object> pfmSubkey)
				{
					Dictionary<string, object> convertedSubkey = new Dictionary<string, object>();
					
					var thirdPartyPropertyListPFMKeys = pfmSubkey.Keys.ToList();
					foreach (string pfmKey in thirdPartyPropertyListPFMKeys)
					{
						switch (pfmKey)
						{
							case "pfm_allowed_file_types":
								if (pfmSubkey["pfm_allowed_file_types"] is not List<object> pfmAllowedFileTypes) { continue; }

								List<string> allowedFileExtensions = new List<string>();
								
								foreach (var pfmAllowedFileType in pfmAllowedFileTypes.OfType<string>().ToList())
								{
									List<string> fileExtensions;
										
									// Types for which UTIHelper returns null add nothing. If none
									// resolve, the key is omitted entirely rather than written as
									// an empty list.
									if ((fileExtensions = UTIHelper.GetFileExtensions(pfmAllowedFileType.ToString())) != null)
									{
										allowedFileExtensions.AddRange(fileExtensions);
									}
								}

								if (allowedFileExtensions.Count() > 0)
								{
									convertedSubkey["pfm_cydatra_allowed_file_extensions"] = allowedFileExtensions;
								}
								break;

							case "pfm_documentation_url":
								if (pfmSubkey["pfm_documentation_url"] is not string pfmSubkeyDocumentationUrl) { continue; }
								convertedSubkey["pfm_cydatra_documentation_url"] = pfmSubkeyDocumentationUrl;
								break;
							case "pfm_excluded":
								if (pfmSubkey["pfm_excluded"] is not bool pfmSubkeyExcluded) { continue; }
								convertedSubkey["pfm_cydatra_ghost_key"] = pfmSubkeyExcluded;
								break;

							case "pfm_range_list_titles":
								if (!pfmSubkey.TryGetValue("pfm_type", out object pfmSubkeyType)) { continue; }
								if (!(pfmSubkeyType is string pfmSubkeyDataType)) { continue; }
								if (!(pfmSubkey.TryGetValue("pfm_range_list", out object pfmSubkeyRangeListValue))) { continue; }
								if (!(pfmSubkeyRangeListValue is List<object> pfmSubkeyRangeList)) { continue; }
								
								// We don't want to do anything with our range list titles if our subkey also contains
								// a range list *values* allow custom value key
								// E.g. this scenario is a segment control, not a search and replace style control
								// (E.g. PhotoAuthorizationAPI payload)
								if (pfmSubkey.ContainsKey("pfm_range_list_allow_custom_value")) { continue; }

								// Skip if our pfm_subkey title and value array count don't match
								if (!(pfmSubkey["pfm_range_list_titles"] is List<object> pfmSubkeyRangeListTitles)) { continue; }
								// Titles are paired with values by index, so the two lists must
								// have the same length. For example, values [1, 2] with titles
								// ["On", "Off"] give {"1": "On", "2": "Off"}.
								if ((pfmSubkeyRangeListTitles.Count() == 0) ||
									(pfmSubkeyRangeListTitles.Count() != pfmSubkeyRangeList.Count())) { continue; }

								Dictionary<string, object> convertedSubkeyRangeList = new Dictionary<string, object>();
								var subkeyRangeListValueIndex = 0;
								foreach (var subkeyRangeListValue in pfmSubkeyRangeList)
								{
									string subkeyRangeListValueKey = null;
									switch (pfmSubkeyDataType)
									{
										case "string":
											subkeyRangeListValueKey = subkeyRangeListValue as string;
											break;
										case "integer":
											// Integers may arrive as long or int, and both become
											// the same decimal string key.
											if ((subkeyRangeListValue as long?) is long longKey)
											{
												subkeyRangeListValueKey = longKey.ToString();
											}
											else if ((subkeyRangeListValue as int?) is int intKey)
											{
												subkeyRangeListValueKey = intKey.ToString();
											}
											break;
										case "real":
											if ((subkeyRangeListValue as Double?) is Double doubleKey)
											{
												// The invariant culture keeps a real key such as 1.5
												// as "1.5" on every system.
												subkeyRangeListValueKey = doubleKey.ToString(System.Globalization.CultureInfo.InvariantCulture);
											}
											else if ((subkeyRangeListValue as float?) is float floatKey)
											{
												subkeyRangeListValueKey = floatKey.ToString(System.Globalization.CultureInfo.InvariantCulture);
											}
											break;
										case "boolean":
											if (subkeyRangeListValue is bool boolKey)
											{
												subkeyRangeListValueKey = (boolKey ? "true" : "false");
											}
											break;
									}
									
									// Values that don't match pfm_type are skipped, but the index
									// still advances so the titles stay aligned with their values.
									if (subkeyRangeListValueKey is not null)
									{
										// Duplicate value keys keep the title of the last
										// occurrence.
										convertedSubkeyRangeList[subkeyRangeListValueKey] = pfmSubkeyRangeListTitles[subkeyRangeListValueIndex];
									}
									
									subkeyRangeListValueIndex++;
								}

								if (convertedSubkeyRangeList.Count() > 0)
								{
									convertedSubkey["pfm_cydatra_pretty_range_list"] = convertedSubkeyRangeList;
								}
								break;

							case "pfm_value_placeholder":
								if (pfmSubkey["pfm_value_placeholder"] is not string pfmSubkeyValuePlaceholder) { continue; }
								convertedSubkey["pfm_cydatra_value_placeholder"] = pfmSubkeyValuePlaceholder;
								break;

							case "pfm_value_processor":
								// Only read alongside pfm_type_input
								break;

							case "pfm_type_input":
								if (pfmSubkey["pfm_type_input"] is not string pfmSubkeyTypeInput) { continue; }
								if (!(pfmSubkey.TryGetValue("pfm_type", out object pfmSubkeyDataTypeValue))) { continue; }
								if (!(pfmSubkeyDataTypeValue is string pfmSubkeyDateType)) { continue; }

								string pfmSubkeyValueProcessor = null;
								if (pfmSubkey.TryGetValue("pfm_value_processor", out object pfmSubkeyValueProcessorValue))
								{
									if (pfmSubkeyValueProcessorValue is string pfmSubkeyValueProcessorString)
									{
										pfmSubkeyValueProcessor = pfmSubkeyValueProcessorString;
									}
								}

								// Catch our special cases
								if (pfmSubkeyTypeInput == "boolean")
								{
									// A boolean input is mapped only for integer-typed keys with
									// no value processor. Every other boolean combination is
									// dropped.
									if ((pfmSubkeyDateType == "integer") && (pfmSubkeyValueProcessor is null))
									{
										convertedSubkey["pfm_cydatra_control_type"] = pfmSubkeyTypeInput;
									}

									// This continue, and the one in the string branch, leave the
									// foreach over keys and behave the same as break here.
									continue;
								}
								else if (pfmSubkeyTypeInput == "string")
								{
									if (pfmSubkeyDateType == "data")
									{
										// Data typed as a string input is accepted raw or in
										// base64. The hex2data processor adds a type adapter, and
										// any other processor is not mapped.
										if (pfmSubkeyValueProcessor is null || pfmSubkeyValueProcessor == "base642data")
										{
											// We'll use the native Profile Creator value ourselves
											convertedSubkey["pfm_cydatra_control_type"] = pfmSubkeyTypeInput;	
										}
										else if (pfmSubkeyValueProcessor == "hex2data")
										{
											convertedSubkey["pfm_cydatra_control_type"] = pfmSubkeyTypeInput;
											convertedSubkey["pfm_cydatra_type_adapter"] = "data-to-hex-string";
										}
									}

									continue;
								}
								
								break;
								
							case "pfm_description_reference":
								if (pfmSubkey.ContainsKey("pfm_description")) { continue; }
								
								// The value is copied whatever its type, unlike the top-level
								// case, which requires a string.
								convertedSubkey["pfm_description"] = pfmSubkey["pfm_description_reference"];
								break;
								
							case "pfm_range_list":
								// We don't want to do anything with our range list values if our subkey also contains
								// a range list *values* allow custom value key
								// E.g. this scenario is a segment control, not a search and replace style control
								// (E.g. PhotoAuthorizationAPI payload)
								if ((pfmSubkey.TryGetValue("pfm_range_list_allow_custom_value", out object pfmSubkeyRangeListAllowCustomValue)) &&
									(pfmSubkeyRangeListAllowCustomValue is bool pfmSubkeyRangeListAllowCustomValueBool) &&
									(pfmSubkeyRangeListAllowCustomValueBool == true))
								{
									// Convert this key to pfm_cydatra_suggestions
									convertedSubkey["pfm_cydatra_suggestions"] = pfmSubkey["pfm_range_list"];
									continue;
								}
								
								// Copy value over
								convertedSubkey[pfmKey] = pfmSubkey[pfmKey]; 
								break;
								
							case "pfm_require":
								if (pfmSubkey["pfm_require"] is not string pfmSubkeyRequire) { continue; }
								
								// Reasonable error resolution here in that we'll assume that an indeterminate
								// always-nested requirement is actually an always requirement.
								if (pfmSubkeyRequire == "always-nested")
								{
									convertedSubkey["pfm_require"] = "always";
								}
								else if (new string[] { "always", "push" }.Contains(pfmSubkeyRequire))
								{
									convertedSubkey["pfm_require"] = pfmSubkeyRequire;
								}
								
								// Silently drop pfm_require's that aren't always/push for use with segments
								break;
								
							case "pfm_required":
								if (pfmSubkey["pfm_required"] is not bool pfmSubkeyRequired) { continue; }
								
								// Convert required to pfm_require
								if ((pfmSubkeyRequired) && (!pfmSubkey.ContainsKey("pfm_require")))
								{
									convertedSubkey["pfm_require"] = "always";
								}
								break;

							case "pfm_note":
								if (pfmSubkey["pfm_note"] is not string pfmSubkeyNote) { continue; }
								convertedSubkey["pfm_cydatra_note"] = pfmSubkeyNote;
								break;

							case "pfm_sensitive":
								if (pfmSubkey["pfm_sensitive"] is not bool pfmSubkeySensitive) { continue; }
								convertedSubkey["pfm_cydatra_sensitive"] = pfmSubkeySensitive;
								break;

							case "pfm_subkeys":
								// This case will be handled specifically after looping through all keys
								break;

							default:
								// Otherwise, just copy the keys over as-is
								if (GlobalConstants.ApplePFMKeyVocabulary.Contains(pfmKey) ||
									GlobalConstants.cydaTraExtendedPFMKeyVocabulary.Contains(pfmKey))
								{
									convertedSubkey[pfmKey] = pfmSubkey[pfmKey];
								}
								break;
						}
					}

					// Deserialize Supported OSes
					SupportedOSes subkeySupportedOSes = PFMSupportedOSesSerialization.DeserializeFromProfileCreator(pfmSubkey, parentSupportedOSes);
					if (subkeySupportedOSes is not null)
					{
						// Only write out supported OSes if we haven't already specified them
						SupportedOSes supportedOSes = subkeySupportedOSes;
						if (!convertedSubkey.ContainsKey("pfmx_supported_oses"))
						{
							// The subkey's supported OSes are serialized against the parent's, and
							// a non-dictionary result writes nothing.
							if (PFMSupportedOSesSerialization.SerializeToPFMXDictionary(
								supportedOSes,
								parentSupportedOSes) is Dictionary<string, object> supportedOSesDictionary)
							{
								convertedSubkey["pfmx_supported_oses"] = supportedOSesDictionary;
							}
						}
					}

					// Now convert the rest of our subkeys
					if (pfmSubkey.TryGetValue("pfm_subkeys", out object pfmSubkeys))
					{
						if (pfmSubkeys is List<object> nestedSubkeys)
						{
							// Nested subkeys inherit this subkey's resolved supported OSes, not
							// the top-level value.
							convertedSubkey["pfm_subkeys"] = ConvertSubkeysToCydaTra(nestedSubkeys, subkeySupportedOSes);
						}
					}

					convertedSubkeys.Add(convertedSubkey);
				}
			}

			return convertedSubkeys;
		}
		
		// MARK: - Static Methods / Convert Third Party Manifests With Segmented Keys
		/**
		 Converts Profile Creator stylee segmented keys in subkeys into nested sub-controls
		 (Facilitated using cydaTra's pfm_cydatra_groups key.)
		 */
		private static Tuple<Dictionary<string, object>, List<string>> ConvertSegmentedSubkeys(List<object> segmentsKeys)
		{
			// Combine segment values first
			List<SegmentGroup> combinedSegments = CombineSegments(segmentsKeys);
			
			// Prune groups before returning them
			var prunedCombinedSegments = PruneGroups(combinedSegments);
			
			Dictionary<string, object> groupsDictionary = new Dictionary<string, object>();
			foreach (var group in prunedCombinedSegments)
			{
				// If two groups share a name, the later one overwrites the earlier here, while the
				// order list still holds the name twice.
				groupsDictionary[group.GroupName] = group.GroupKeys;
			}
			
			// Item1 maps each group name to its keys. Item2 lists the same names in pruned order,
			// since the dictionary does not carry that order.
			return new Tuple<Dictionary<string, object>, List<string>>(groupsDictionary, prunedCombinedSegments.Select(group => group.GroupName).ToList());
		}
		
		private static List<SegmentGroup> CombineSegments(List<object> segmentsKeys)
		{
			List<SegmentGroup> segmentGroups = new List<SegmentGroup>();
			
			foreach (var segmentsKey in segmentsKeys.OfType<Dictionary<string, object>>().ToList())
			{
				if (segmentsKey.TryGetValue("pfm_segments", out object segmentsPair))
				{
					if (segmentsPair is Dictionary<string, object> segments)
					{
						List<string> segmentTitles;
						if (segmentsKey.TryGetValue("pfm_range_list_titles", out object segmentsPairTitlesValue) &&
							segmentsPairTitlesValue is List<object> segmentsPairTitles)
						{
							// When titles are given, they choose and order the segments.
							// Non-string titles are dropped, and titles with no matching segment
							// are skipped further down.
							segmentTitles = segmentsPairTitles.OfType<string>().ToList();
						}
						else
						{
							// Without titles, segment names are sorted so that the group order
							// does not depend on dictionary order.
							segmentTitles = segments.Keys.OrderBy(key => key).ToList();
						}

						string originalControlName;
						if (segmentsKey.TryGetValue("pfm_name", out object controlNameValue))
						{
							if (controlNameValue is string controlName)
							{
								originalControlName = controlName;
							}
							else
							{
								// This shouldn't be possible, but we need some control title for some reason to avoid subsequent crashes
								// and edge cases that might occur here..
								originalControlName = "";
							}
						}
						else
						{
							// This shouldn't be possible, but we need some control title for some reason to avoid subsequent crashes
							// and edge cases that might occur here..
							originalControlName = "";
						}

						foreach (string segmentTitle in segmentTitles)
						{
							// Each segment value must be a list. Non-string entries in that list
							// are discarded.
							if (segments.TryGetValue(segmentTitle, out var segmentRange))
							{
								if (segmentRange is List<object> segmentRangeSegments)
								{
									var segmentGroupRangeStrings = segmentRangeSegments.OfType<string>().ToList();
									
									SegmentGroup segmentGroup = new SegmentGroup
									{
										GroupName = segmentTitle,
										GroupKeys = segmentGroupRangeStrings,
										OriginalControlName = originalControlName
									};
									
									// Add our parsed segment group
									segmentGroups.Add(segmentGroup);
								}
							}
						}
					}
				}
			}
			
			return segmentGroups;
		}
		
		/**
		 Prunes off additional groups so that we don't end up with duplicates
		*/
		private static List<SegmentGroup> PruneGroups(List<SegmentGroup> groups)
		{
			var prunedGroups = groups.ToList();
			
			// Tuple here is a companion list, not sub-list; Item 1 is the segment group, Item 2 is the control whose references are removed
			List<Tuple<SegmentGroup, string>> groupsWhoseReferencesAreRemoved = new List<Tuple<SegmentGroup, string>>();
			
			// Walks the groups from last to first, so later segment controls are folded into the
			// earlier groups that reference them. Reordering within prunedGroups follows that
			// direction.
			foreach (SegmentGroup group in groups.AsEnumerable().Reverse())
			{
				// Loop through all groups, prune off last element (which is itself) and ensure it isn't connected to
				// other groups.  (Because the other dictionary keys are being nil'ed out.)
				foreach (SegmentGroup innerGroup in groups)
				{
					if (innerGroup != group)
					{
						// A group is nested when another group's key list contains the name of the
						// control that produced it. Only the control name links them, so an empty
						// control name matches a literal empty key.
						if (innerGroup.GroupKeys.Contains(group.OriginalControlName))
						{
							// The reference is recorded here but removed only after every group
							// has been visited. Other groups may still need the control name as a
							// key to find their own nesting while this loop runs.
							groupsWhoseReferencesAreRemoved.Add(new Tuple<SegmentGroup, string>(innerGroup, group.OriginalControlName));

							// Only the last group will match the group reference name originally passed in, so just remove
							// that and leave the rest, if the key doesn't exist in our original data set
							foreach (string groupKey in group.GroupKeys)
							{
								if (innerGroup.GroupKeys.Contains(groupKey))
								{
									innerGroup.GroupKeys.Remove(groupKey);
								}
							}

							// Rename our combined reference
							if ((!group.GroupName.StartsWith($"{innerGroup.GroupName} ")) && (group.GroupName != innerGroup.GroupName))
							{
								group.GroupName = $"{innerGroup.GroupName} {group.GroupName}";
							}
							
							// Prune off our superceded parent parameter
							prunedGroups.Remove(group);
							int parentIndex = prunedGroups.IndexOf(innerGroup);
							prunedGroups.Insert(parentIndex + 1, group);
						}
					}
				}
			}
			
			// Yanking our referenced keys a bit obtusely here because we need to preserve the entire set for the un-pruned
			// groups when parsing, and the order in which the references and groups are removed matters a great deal
			foreach (var groupsWhoseReferencesAreRemovedReference in groupsWhoseReferencesAreRemoved)
			{
				if (groupsWhoseReferencesAreRemovedReference.Item1.GroupKeys.Contains(groupsWhoseReferencesAreRemovedReference.Item2))
				{
					groupsWhoseReferencesAreRemovedReference.Item1.GroupKeys.Remove(groupsWhoseReferencesAreRemovedReference.Item2);
				}
			}
			
			// Finally, remove blank group keys before returning these names
			prunedGroups = prunedGroups
				.Where(group => group.GroupKeys.Count() > 0)
				.ToList();
			
			return prunedGroups;
		}
	}
}

#pragma warning restore 1591
