using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Claunia.PropertyList;
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests
{
	/// <summary>
	/// Finds manifests through EnumerateStandardizedManifests and reads them as property lists.
	/// Icon lookups and the latest edit date are cached per instance and never reset.
	/// </summary>
	public class BundledManifestRepository : ManifestRepository
	{
		private DateTime? mostRecentModificationDate;
		private Uri standardizedManifestDirectory;

		private BundledManifestRepository() { }

		public BundledManifestRepository(Uri manifestsStorage)
		{
			standardizedManifestDirectory = manifestsStorage;
		}

		public override Uri StandardizedManifestsDirectory
		{
			get
			{
				return standardizedManifestDirectory;
			}
		}

		public override bool IsReady
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Icons found so far, keyed by the domain stored in each manifest, not by the domain asked
		/// for.
		/// </summary>
		private Lazy<Dictionary<string, DomainIconRecord>> IconsPartial = new Lazy<Dictionary<string, DomainIconRecord>>();
		/// <summary>
		/// Manifests already scanned for icons, so a later lookup resumes where the last one
		/// stopped instead of parsing every file again.
		/// </summary>
		private Lazy<List<Uri>> ManifestsLoadedForIcon = new Lazy<List<Uri>>();

		/// <summary>
		/// Scans manifests lazily and stops at the first file whose domain matches. Returns null
		/// when no manifest has an icon for the domain, and every file is then marked as scanned,
		/// so later misses return null without parsing anything.
		/// </summary>
		public DomainIconRecord IconDataForDomain(string domain)
		{
			// First check if we already have it.
			DomainIconRecord data;
			if (IconsPartial.Value.TryGetValue(domain, out data))
			{
				// We do already have it.
				return data;
			}

			// We don't already have it, so keep loading manifest files and check them.
			foreach (Uri manifestPath in EnumerateStandardizedManifests())
			{
				// Check if we've already loaded icons until this manifest.
				if (ManifestsLoadedForIcon.Value.Contains(manifestPath))
				{
					// A manifest scanned by an earlier call has already put its icon, if any, into
					// the cache, so it holds nothing new.
					continue;
				}

				// Add this file path to the list of manifests we've looked through.
				ManifestsLoadedForIcon.Value.Add(manifestPath);

				// Load up the partial manifest file and try to get the icon for this domain.
				var dictionary = PropertyListParser.Parse(manifestPath.LocalPath) as NSDictionary;
				// A root that is not a dictionary is skipped but stays marked as scanned.
				if (dictionary == null)
				{
					continue;
				}
				var manifestValues = dictionary.ToDictionary();
				object imageObj;
				if (manifestValues.TryGetValue("pfm_cydatra_icon", out imageObj))
				{
					byte[] image = imageObj as byte[];
					object domainObj;
					if (image != null && manifestValues.TryGetValue("pfm_domain", out domainObj))
					{
						string storedDomain = domainObj as string;
						if (storedDomain != null)
						{
							// A missing or non-boolean template flag counts as false.
							bool isTemplate = manifestValues.Get("pfm_cydatra_icon_is_template") as bool? ?? false;
							data = new DomainIconRecord(image, isTemplate);
							// Icons for other domains are cached too, so one scan serves later
							// lookups.
							IconsPartial.Value[storedDomain] = data;
							if (storedDomain == domain)
							{
								return data;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The first completed result is cached and returned from then on, including
		/// DateTime.MinValue. Calls that overlap before the first one finishes each scan the files.
		/// </summary>
		public async Task<DateTime> FindMostRecentModificationDate()
		{
			if (mostRecentModificationDate != null)
			{
				return mostRecentModificationDate.GetValueOrDefault();
			}

			DateTime result = await Task.Run<DateTime>(() =>
			{
				// Keep checking each manifest as we need to check when each manifest was last updated by us...
				DateTime mostRecentDate = DateTime.MinValue;
				foreach (Uri manifestPath in EnumerateStandardizedManifests())
				{
					Dictionary<string, object> manifestValues;
					try
					{
						var dictionary = PropertyListParser.Parse(manifestPath.LocalPath) as NSDictionary;
						if (dictionary == null)
						{
							// One unreadable or non-dictionary manifest makes the whole result
							// DateTime.MinValue, not just that file. Because that value is cached,
							// it stays for the life of the instance.
							return DateTime.MinValue;
						}
						manifestValues = dictionary.ToDictionary();
					}
					catch
					{
						return DateTime.MinValue;
					}
					var lastModifiedObj = manifestValues.Get("pfm_cydatra_last_modification");
					// Manifests without a date, or with a value of another type, are ignored. With
					// no dates at all the result is DateTime.MinValue.
					if (lastModifiedObj is DateTime)
					{
						DateTime lastModified = (DateTime)lastModifiedObj;
						if (mostRecentDate < lastModified)
						{
							mostRecentDate = lastModified;
						}
					}
				}
				return mostRecentDate;
			});

			mostRecentModificationDate = result;

			return result;
		}
	}
}
