/*
 * Opens a bundle directory and builds its merged property-list manifest. The constructor checks
 * for Contents/Resources, takes the first ".manifest" file there and parses it as a dictionary,
 * throwing on any failure. GetManifest changes that stored dictionary in place: it fills in title
 * and description from the English strings file and derives the domain. It then writes these
 * values as defaults into the template's payload subkeys. Finally it merges the strings file's
 * support data and then the template into the result.
 */
using System;
using System.IO;
using System.Linq;
using Claunia.PropertyList;
using System.Collections.Generic;

namespace NORSANEX.Manifests.ManifestBundle
{
	public class Bundle
	{
		private DirectoryInfo resourcesDirectoryInfo;
		private NSDictionary manifest;
		/// <summary>
		/// Created lazily, so en.lproj is searched on the first read of Value only, and that
		/// result, possibly null, is reused by every later call.
		/// </summary>
		private Lazy<StringsFile> EnglishStringsFile;
		private FileInfo manifestFileInfo;

		/// <summary>
		/// The checks run in order and each failure throws a plain Exception, so a bundle with
		/// Contents/Resources but no ".manifest" file stops at the third check.
		/// </summary>
		public Bundle(string path) {
			if (new DirectoryInfo(path) is not DirectoryInfo bundleDirectoryInfo || !bundleDirectoryInfo.Exists) {
				throw new Exception("No bundle found at path.");
			}
			if (new DirectoryInfo(System.IO.Path.Combine(path, System.IO.Path.Combine("Contents", "Resources"))) is not DirectoryInfo resourcesDirectoryInfo || !resourcesDirectoryInfo.Exists) {
				throw new Exception("Bundle has no Resources directory.");
			}
			// Extension matching is ordinal and case-sensitive, so "a.MANIFEST" is not found; if
			// several files match, the first one returned by GetFiles wins.
			if (resourcesDirectoryInfo.GetFiles().FirstOrDefault(file => file.Extension.Equals(".manifest")) is not FileInfo manifestFileInfo) {
				throw new Exception("Bundle has no manifest.");
			}
			if (PropertyListParser.Parse(manifestFileInfo.FullName) is not NSDictionary manifest) {
				throw new Exception("Bundle manifest is corrupted.");
			}
			this.resourcesDirectoryInfo = resourcesDirectoryInfo;
			this.manifestFileInfo = manifestFileInfo;
			this.manifest = manifest;
			// Deferring the lookup keeps a missing or unreadable strings file from failing
			// construction.
			EnglishStringsFile = new(() => { return GetEnglishStringsFile(); });
		}

		public NSDictionary GetManifest() {
			string titleEntryPlaceholderString = null;
			if (manifest.TryGetValue("pfm_name", out NSObject pfmName) && pfmName is NSString pfmNameString) {
				titleEntryPlaceholderString = pfmNameString.ToString();
				// The placeholder is removed from the stored manifest itself, so a later call
				// finds no pfm_name and skips the strings-file titles.
				manifest.Remove("pfm_name");
			}
			string title = null;
			string description = null;
			// Each non-empty value for the placeholder is written into the manifest under its own
			// key, but only pfm_title and pfm_description are also kept for the template defaults.
			if (titleEntryPlaceholderString != null && EnglishStringsFile.Value?.PFMValuesForKeyName(titleEntryPlaceholderString) is Dictionary<string, string> stringsTitles) {
				foreach (KeyValuePair<string, string> kvp in stringsTitles) {
					if (!string.IsNullOrEmpty(kvp.Value)) {
						manifest[kvp.Key] = new NSString(kvp.Value);
						switch (kvp.Key) {
							case "pfm_description":
								description = kvp.Value;
								break;
							case "pfm_title":
								title = kvp.Value;
								break;
							default: break;
						}
					}
				}
			}
			// The manifest's own values are used only when the strings file gave none, so
			// strings-file text takes precedence.
			if (title == null && manifest.TryGetValue("pfm_title", out NSObject titleObject) && titleObject is NSString manifestTitleValue) {
				title = manifestTitleValue.ToString();
			}
			if (description == null && manifest.TryGetValue("pfm_description", out NSObject descriptionObject) && descriptionObject is NSString descriptionValue) {
				description = descriptionValue.ToString();
			}
			string manifestDomainName;
			if (manifest.TryGetValue("pfm_domain", out NSObject domainObject) && domainObject is NSString domainValue) {
				manifestDomainName = domainValue.ToString();
			} else {
				// The file name without its extension becomes the domain, e.g. "foo.bar.manifest"
				// gives "foo.bar", and it is written back so the result always carries pfm_domain.
				manifestDomainName = manifestFileInfo.Name.Remove(manifestFileInfo.Name.Length - manifestFileInfo.Extension.Length);
				manifest["pfm_domain"] = new NSString(manifestDomainName);
			}
			NSDictionary pfmTemplate = ManifestBuilder.GetPFMTemplate();
			if (pfmTemplate.TryGetValue("pfm_subkeys", out NSObject templateSubkeysObject) && templateSubkeysObject is NSArray templateSubkeys) {
				// Entries that are not dictionaries fail the cast and are skipped, so only the
				// first dictionary subkey named PayloadDisplayName gets the title as its default.
				if (title != null && templateSubkeys.FirstOrDefault((NSObject subkey) => { return ((subkey as NSDictionary)?.TryGetValue("pfm_name", out NSObject entry) ?? false) && entry is NSString _entry && _entry.ToString() == "PayloadDisplayName"; }) is NSDictionary titleSubkeyDictionary) {
					titleSubkeyDictionary["pfm_default"] = new NSString(title);
				}
				if (description != null && templateSubkeys.FirstOrDefault((NSObject subkey) => { return ((subkey as NSDictionary)?.TryGetValue("pfm_name", out NSObject entry) ?? false) && entry is NSString _entry && _entry.ToString() == "PayloadDescription"; }) is NSDictionary descriptionSubkeyDictionary) {
					descriptionSubkeyDictionary["pfm_default"] = new NSString(description);
				}
				// PayloadType and PayloadIdentifier both default to the same domain string.
				if (templateSubkeys.FirstOrDefault((NSObject subkey) => { return ((subkey as NSDictionary)?.TryGetValue("pfm_name", out NSObject entry) ?? false) && entry is NSString _entry && _entry.ToString() == "PayloadType"; }) is NSDictionary payloadTypeSubkeyDictionary) {
					payloadTypeSubkeyDictionary["pfm_default"] = new NSString(manifestDomainName);
				}
				if (templateSubkeys.FirstOrDefault((NSObject subkey) => { return ((subkey as NSDictionary)?.TryGetValue("pfm_name", out NSObject entry) ?? false) && entry is NSString _entry && _entry.ToString() == "PayloadIdentifier"; }) is NSDictionary payloadIdentifierSubkeyDictionary) {
					payloadIdentifierSubkeyDictionary["pfm_default"] = new NSString(manifestDomainName);
				}
			}
			NSDictionary mergedManifest = manifest;
			if (EnglishStringsFile.Value?.GetPFMSupport() is NSDictionary dictionary) {
				// Strings-file support data is listed after the manifest and merged with
				// SkipNewSubkeys.
				mergedManifest = NSObject.Wrap(ManifestMerger.MergeManifests(new List<Dictionary<string, object>> { mergedManifest.ToDictionary(), dictionary.ToDictionary() }, ManifestMerger.MergeOptions.SkipNewSubkeys));
			}
			if (pfmTemplate != null) {
				// The template is listed first and the manifest second, and they merge with no
				// options.
				mergedManifest = NSObject.Wrap(ManifestMerger.MergeManifests(new List<Dictionary<string, object>> { pfmTemplate.ToDictionary(), mergedManifest.ToDictionary() }, ManifestMerger.MergeOptions.None));
			}
			return mergedManifest;
		}

		/// <summary>
		/// Only the exact names "en.lproj" and "Localizable.strings" match; any exception while
		/// listing or parsing gives null, like a missing file does.
		/// </summary>
		private StringsFile GetEnglishStringsFile() {
			try {
				if (resourcesDirectoryInfo.GetDirectories().FirstOrDefault(directory => directory.Name.Equals("en.lproj")) is DirectoryInfo englishStringsDirectoryInfo && englishStringsDirectoryInfo.GetFiles().FirstOrDefault(file => file.Name.Equals("Localizable.strings")) is FileInfo englishStringsFileInfo) {
					return new StringsFile(englishStringsFileInfo.FullName);
				}
			} catch { return null; }
			return null;
		}
	}
}
