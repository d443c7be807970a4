/*
 * Loads and validates manifest-operations.plist from a working directory in one constructor,
 * throwing a CLIException subclass at the first check that fails. The checks run in a fixed order:
 * the file exists, its root is a dictionary, OutputDirectory is a string that resolves inside the
 * working directory, and ManifestsToProcess holds at least one dictionary. The optional
 * search-directory and sort-order lists are read last. They stay null when they are absent or are
 * not arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace NORSANEX.Manifests.CLI
{
	public class OperationSettings
	{
		public Uri OutputDirectoryUri;
		public List<Uri>? IconSearchDirectories;
		public List<Uri>? ManifestSupportSearchDirectories;
		public List<Dictionary<string, object>> Operations;
		public List<string>? SortOrder;

		public OperationSettings(Uri workingDirectory)
		{
			// The plist path is resolved relative to workingDirectory, so that Uri must end with a
			// separator or its last segment is replaced.
			Uri plistUri = new Uri(workingDirectory, "manifest-operations.plist");
			if (!File.Exists(plistUri.LocalPath))
			{
				throw new PlistNotFoundException();
			}

			if (PropertyListParser.Parse(plistUri.LocalPath) is not NSDictionary plistRoot)
			{
				throw new PlistNotDictionaryException();
			}

			Dictionary<string, object> settings = plistRoot.ToDictionary();

			if (!settings.TryGetValue("OutputDirectory", out object? outputDirectoryValue) || outputDirectoryValue is not string outputDirectory)
			{
				throw new NoOutputDirectoryInPlistException();
			}

			// The added separator makes the Uri a directory, so later relative paths resolve
			// inside it. Example: working directory /w/ and 'out' give /w/out/.
			OutputDirectoryUri = new Uri(workingDirectory, Commands.AddTrailingDirectorySeparatorIfMissing(outputDirectory));
			// This is a plain string prefix test; for example, '../out' resolves to a sibling of
			// the working directory and fails it.
			if (!OutputDirectoryUri.LocalPath.StartsWith(workingDirectory.LocalPath))
			{
				throw new OutputDirectoryNotSubdirectoryOfWorking();
			}

			if (!settings.TryGetValue("ManifestsToProcess", out object? manifestsValue) || manifestsValue is not List<object> manifests)
			{
				throw new NothingToDoException();
			}

			// Entries that are not dictionaries are dropped silently; if none remain, the next
			// check throws.
			Operations = manifests.OfType<Dictionary<string, object>>().ToList();
			if (Operations.Count() == 0)
			{
				throw new NothingToDoException();
			}

			// Entries that are not strings are skipped, and each remaining path is resolved like
			// the output directory.
			if (settings.TryGetValue("ManifestSupportSearchDirectories", out object? supportValue) && supportValue is List<object> supportDirectories)
			{
				ManifestSupportSearchDirectories = supportDirectories
					.OfType<string>()
					.Select(path => new Uri(workingDirectory, Commands.AddTrailingDirectorySeparatorIfMissing(path)))
					.ToList();
			}

			if (settings.TryGetValue("IconSearchDirectories", out object? iconValue) && iconValue is List<object> iconDirectories)
			{
				IconSearchDirectories = iconDirectories
					.OfType<string>()
					.Select(path => new Uri(workingDirectory, Commands.AddTrailingDirectorySeparatorIfMissing(path)))
					.ToList();
			}

			if (settings.TryGetValue("SortOrder", out object? sortValue) && sortValue is List<object> sortOrder)
			{
				SortOrder = sortOrder.OfType<string>().ToList();
			}
		}
	}
}
