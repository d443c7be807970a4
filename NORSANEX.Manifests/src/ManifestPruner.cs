using Claunia.PropertyList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
	public class ManifestPruner
	{
		readonly NSDictionary manifest;
		/// <summary>
		/// Cache of target paths already found absent, so repeated conditions skip the slow
		/// aggressive search. Paths are never removed, which holds because pruning only deletes
		/// references, not subkeys.
		/// </summary>
		readonly List<NSString> nonExistantSubkeyPaths = new List<NSString>();

		// Unless otherwise specified, all methods of this class apply their pruning process to the entirety of the manifest provided in the ManifestPruner initializer.

		public ManifestPruner(NSDictionary manifest) => this.manifest = manifest;

		// Calling Prune() will prune all dangling references in the manifest.
		public void Prune() => PruneDanglingReferences();

		// Pruning dangling references removes any references that point to nonexistant subkeys in the manifest. Currently pruned references include
		// conditional and exclude subkey dictionaries and subkey names listed in the manifest's groups.
		public void PruneDanglingReferences() {
			FindSubkeysAndPruneDanglingReferences(manifest); // Finds and prunes subkeys within the subkeys of the manifest.
			ExamineGroupsAndPruneDanglingReferences(); // Prunes subkey names in the manifest's groups that match no subkey of the manifest.
		}

		void FindSubkeysAndPruneDanglingReferences(NSDictionary dictionary) {
			if (dictionary.Get("pfm_subkeys") is NSArray subkeys) {
				foreach (NSDictionary subkeyDictionary in subkeys.OfType<NSDictionary>()) {
					PruneDanglingReferences(subkeyDictionary);
				}
			}
		}

		void PruneDanglingReferences(NSDictionary subkeyDictionary) {
			ExamineConditionalsAndPruneDanglingReferences("pfm_conditionals", subkeyDictionary); // Prunes dangling references in pfm_conditionals subkeys.
			ExamineConditionalsAndPruneDanglingReferences("pfm_exclude", subkeyDictionary); // Prunes dangling references in pfm_exclude subkeys.
			FindSubkeysAndPruneDanglingReferences(subkeyDictionary); // Prunes dangling references in subkeys' subkeys.
		}

		/// <summary>
		/// A condition dangles when its target path is missing and it is not marked with a
		/// different domain; conditions aimed at another payload domain are kept. A conditional
		/// whose conditions all dangle is dropped whole, and when every conditional is dropped the
		/// tag itself is removed.
		/// </summary>
		void ExamineConditionalsAndPruneDanglingReferences(string tag, NSDictionary subkeyDictionary) {
			if (subkeyDictionary.Get(tag) is NSArray conditionals) {
				var prunedConditionals = new List<NSDictionary>();
				foreach (NSDictionary conditionalDictionary in conditionals.OfType<NSDictionary>()) {
					if (conditionalDictionary.Get("pfm_target_conditions") is NSArray conditions) {
						// Removals are gathered first and applied after the loop, because removing
						// from an NSArray while enumerating it would break the foreach.
						var dangling = new List<NSDictionary>();
						foreach (NSDictionary conditionDictionary in conditions.OfType<NSDictionary>()) {
							if (conditionDictionary.Get("pfm_target") is NSString subkeyPath && !KeyPathExistsInManifest(subkeyPath)) {
								if (conditionDictionary.Get("pfm_domain") is NSString subkeyDomain &&
								    manifest.Get("pfm_domain") is NSString manifestDomain &&
								    !subkeyDomain.Equals(manifestDomain)) {
									continue;
								}
								dangling.Add(conditionDictionary);
							}
						}
						// A conditional with an empty conditions array also matches here (0 == 0),
						// so it is dropped too.
						if (dangling.Count == conditions.Count) {
							prunedConditionals.Add(conditionalDictionary);
						} else if (dangling.Count > 0) {
							foreach (NSDictionary danglingConditon in dangling) {
								conditions.Remove(danglingConditon);
							}
						}
					}
				}
				// Also true when the array holds no dictionaries at all, which removes the tag.
				if (prunedConditionals.Count == conditionals.Count) {
					subkeyDictionary.Remove(tag);
				} else if (prunedConditionals.Count > 0) {
					foreach (NSDictionary prunedConditional in prunedConditionals) {
						conditionals.Remove(prunedConditional);
					}
				}
			}
		}

		void ExamineGroupsAndPruneDanglingReferences() {
			if (manifest.Get("pfm_cydatra_groups") is NSDictionary groupsDictionary) {
				// Only arrays are edited in place; the groups dictionary itself is not altered
				// while it is enumerated.
				foreach (KeyValuePair<string, NSObject> groupDictionaryEntry in groupsDictionary) {
					if (groupDictionaryEntry.Value is NSArray group) {
						var dangling = new List<NSString>();
						// Group entries are matched by bare name anywhere in nested dictionary
						// subkeys, not by dotted path.
						foreach (NSString groupEntry in group.OfType<NSString>()) {
							if (!KeyNameExistsInManifest(groupEntry)) {
								dangling.Add(groupEntry);
							}
						}
						foreach (NSString entry in dangling) {
							group.Remove(entry);
						}
					}
				}
			}
		}

		bool KeyPathExistsInManifest(NSString subkeyPath) {
			if (nonExistantSubkeyPaths.Contains(subkeyPath)) {
				return false;
			} else if (CheckIfKeyPathExists(subkeyPath) || AggressiveCheckIfKeyPathExists(subkeyPath)) {
				return true;
			}
			nonExistantSubkeyPaths.Add(subkeyPath);
			return false;
		}

		bool KeyNameExistsInManifest(NSString subkeyName) {
			if (manifest.Get("pfm_subkeys") is NSArray subkeys && CheckIfKeyNameExists(subkeys, subkeyName)) {
				return true;
			}
			return false;
		}

		bool CheckIfKeyPathExists(NSString keyPath) {
			NSArray searchedSubkeys = manifest.Get("pfm_subkeys") as NSArray;
			if (searchedSubkeys == null) {
				return false;
			}
			// Each dot component must name a subkey nested inside the previous one, e.g. 'A.B'
			// needs subkey B inside subkey A.
			string[] pathComponents = keyPath.ToString().Split('.');
			for (int i = 0; i < pathComponents.Length; i++) {
				string pathComponent = pathComponents[i];
				NSDictionary subkeyDictionary = (searchedSubkeys?.FirstOrDefault(subkey => (subkey as NSDictionary)?.Get("pfm_name") as NSString is NSString subkeyName && subkeyName.ToString() == pathComponent)) as NSDictionary;
				if (subkeyDictionary != null) {
					searchedSubkeys = subkeyDictionary.Get("pfm_subkeys") as NSArray;
				} else {
					return false;
				}
			}
			return true;
		}

		// 'Aggressively' checking whether a key path exists is a technique which bypasses rules indicating where subkeys are nested. For example, 'Array.Element.Value'
		// might actually exist within the manifest despite not technically being at that exact path. I.e., maybe 'Element' and 'Value' are both keys within the 'Array'
		// subkey, causing both 'Array.Element' and 'Array.Element.Value' to evaluate to false even though 'Value' actually exists. Aggressive checks would give the
		// correct results for this example. Though useful, the problem with this technique is that performs subkey name loops and is thus prohibitively slow when
		// being used a lot.
		bool AggressiveCheckIfKeyPathExists(NSString keyPath) => AggressiveGetSubkey(manifest, keyPath.ToString()) != null;

		/// <summary>
		/// Tries the longest dotted prefix as one subkey name, then shortens it and searches the
		/// remaining suffix inside the match. For 'A.B.C' it tries 'A.B.C', then 'A.B' with 'C'
		/// beneath, then 'A' with 'B.C' beneath. The first prefix that matches wins, with no
		/// backtracking.
		/// </summary>
		static NSDictionary AggressiveGetSubkey(NSDictionary subkeyDictionary, string keyName) {
			if (subkeyDictionary.Get("pfm_subkeys") is not NSArray subkeys) {
				return null;
			}
			var components = keyName.ToString().Split('.').ToList();
			var downComponents = new List<string>();
			NSDictionary result = null;
			while (components.Count > 0) {
				var testedSubkeyName = string.Join(".", components);
				if (subkeys.FirstOrDefault(searchedSubkey => searchedSubkey as NSDictionary is NSDictionary subkey && subkey.Get("pfm_name") as NSString is NSString subkeyName && subkeyName.ToString() == testedSubkeyName) is NSDictionary searchedSubkey) {
					result = downComponents.Count switch {
						0 => searchedSubkey,
						_ => AggressiveGetSubkey(searchedSubkey, string.Join(".", downComponents))
					};
					break;
				} else {
					var component = components.Last();
					if (component != null) {
						downComponents.Insert(0, component);
					}
					components.RemoveAt(components.Count - 1);
				}
			}
			return result;
		}

		static bool CheckIfKeyNameExists(NSArray subkeys, NSString subkeyName) {
			foreach (NSDictionary subkeyDictionary in subkeys.OfType<NSDictionary>()) {
				if (subkeyDictionary.Get("pfm_name") is NSString name) {
					if (name.Equals(subkeyName)) {
						return true;
					}
					// Recursion only descends into subkeys typed "dictionary", so names nested
					// under arrays do not count.
					if (subkeyDictionary.Get("pfm_type") is NSString type && type.ToString() == "dictionary" && subkeyDictionary.Get("pfm_subkeys") is NSArray subkeysSubkeys && CheckIfKeyNameExists(subkeysSubkeys, subkeyName)) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
