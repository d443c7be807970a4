using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Claunia.PropertyList;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.Serialization;

namespace NORSANEX.Manifests
{
    /// <summary>
    /// A repository whose original manifests change over time. Each pass standardizes only the
    /// domains whose originals were added, changed or removed since the last pass, as recorded in
    /// the modification index, and reports them in Status.LastResults.
    /// </summary>
    public abstract class UpdatingManifestRepository : ManifestRepository
    {
        // Support files sit among the originals under this name (see SupportMerger), so they are
        // not originals themselves.
        private static readonly string SupportFileNameSuffix = " manifest-support." + GlobalConstants.PlistFileExtension;

        public UpdatingRepositoryStatus Status { get; set; }

        public Uri LocalStorageRootDirectory { get; private set; }

        public abstract Uri OriginalManifestsDirectory { get; }

        public abstract bool IsProfileManifestsRepository { get; }

        public override Uri StandardizedManifestsDirectory
        {
            get { return UriUnderRoot("standardized-manifests/"); }
        }

        public Uri ModificationIndexUri
        {
            get { return UriUnderRoot("modification-index." + GlobalConstants.PlistFileExtension); }
        }

        /// <summary>
        /// False while the last check left an error that makes the repository unusable.
        /// </summary>
        public override bool IsReady
        {
            get { return !Status.Exceptions.OfType<RepositoryInvalidatingException>().Any(); }
        }

        private readonly object updatesCheckLock = new object();
        private Task updatesCheck = Task.CompletedTask;
        private bool updatesCheckQueued;
        private readonly SemaphoreSlim runningCheck = new SemaphoreSlim(1, 1);

        protected UpdatingManifestRepository(Uri localStorageRootDirectory)
        {
            if (localStorageRootDirectory == null)
            {
                throw new RepositoryLocalStorageUriNullException();
            }

            LocalStorageRootDirectory = Utilities.FastenDirectoryUri(localStorageRootDirectory);
            Status = new UpdatingRepositoryStatus();
        }

        public abstract Task CheckForUpdatesAndUpdateAsync(CancellationToken cancellationToken);

        public Uri UriUnderRoot(string relativePath)
        {
            return new Uri(LocalStorageRootDirectory, relativePath);
        }

        public Uri UriUnderOriginal(params string[] pathComponents)
        {
            return new Uri(OriginalManifestsDirectory, String.Join("/", pathComponents));
        }

        /// <summary>
        /// Every plist beneath the originals folder except support files, in path order; a missing
        /// folder gives an empty list.
        /// </summary>
        public List<Uri> EnumeratedOriginalManifests()
        {
            List<Uri> manifestUris = new List<Uri>();

            try
            {
                IEnumerable<string> manifestPaths = Directory.EnumerateFiles(OriginalManifestsDirectory.LocalPath, "*." + GlobalConstants.PlistFileExtension, SearchOption.AllDirectories);
                manifestUris.AddRange(manifestPaths.Where(path => !path.EndsWith(SupportFileNameSuffix)).Order(StringComparer.Ordinal).Select(path => new Uri(path)));
            }
            catch { }

            return manifestUris;
        }

        /// <summary>
        /// Queues a check after the one running, if any; calls made while a check is still waiting
        /// to start are served by that check.
        /// </summary>
        public void InitiateUpdatesCheck()
        {
            lock (updatesCheckLock)
            {
                if (updatesCheckQueued) { return; }
                updatesCheckQueued = true;

                updatesCheck = updatesCheck.ContinueWith(_ =>
                {
                    lock (updatesCheckLock) { updatesCheckQueued = false; }
                    return CheckForUpdatesAndUpdateAsync(CancellationToken.None);
                }).Unwrap();
            }
        }

        /// <summary>
        /// Waits for a check that is running, whoever started it; disposing the result lets the
        /// next one start.
        /// </summary>
        protected async Task<IDisposable> WaitForRunningCheckAsync()
        {
            await runningCheck.WaitAsync();
            return new RunningCheckRelease(runningCheck);
        }

        private sealed class RunningCheckRelease(SemaphoreSlim semaphore) : IDisposable
        {
            public void Dispose() => semaphore.Release();
        }

        public void SetStatusToNotUpdating(CancellationToken cancellationToken)
        {
            Status.IsCheckingForUpdates = false;
            cancellationToken.ThrowIfCancellationRequested();
        }

        public void CheckForManifestErrors()
        {
            List<Uri> standardizedManifests = EnumerateStandardizedManifests();
            if (standardizedManifests.Count < 1)
            {
                throw new RepositoryNoStandardizedManifestsException();
            }

            if (!LoadManifests(standardizedManifests).Values.Any(manifest => manifest.Get("pfm_domain") as string == GlobalConstants.GeneralConfigurationDomainString))
            {
                throw new RepositoryNoGeneralConfigurationManifestException();
            }

            if (!File.Exists(ModificationIndexUri.LocalPath))
            {
                throw new RepositoryModificationIndexDoesNotExistException();
            }
        }

        /// <summary>
        /// Deletes only files inside local storage; files that are missing or cannot be deleted are
        /// skipped.
        /// </summary>
        public void SafelyRemoveLocalStorageFiles(List<Uri> fileUris)
        {
            foreach (Uri fileUri in fileUris)
            {
                if (!Path.GetFullPath(fileUri.LocalPath).StartsWith(LocalStorageRootDirectory.LocalPath)) { continue; }

                try
                {
                    File.Delete(fileUri.LocalPath);
                }
                catch { }
            }
        }

        /// <summary>
        /// True for a relative path that stays inside the folder it is taken from: "a/../b" is
        /// contained, "../b", "/b" and null are not.
        /// </summary>
        public static bool IsRelativePathContained(string? relativePath)
        {
            if (String.IsNullOrEmpty(relativePath) || Path.IsPathRooted(relativePath) || !Uri.TryCreate(relativePath, UriKind.Relative, out _))
            {
                return false;
            }

            int depth = 0;
            foreach (string component in relativePath.Split('/', '\\'))
            {
                if (component == "..")
                {
                    if (--depth < 0) { return false; }
                }
                else if (component != "." && component != "")
                {
                    depth++;
                }
            }

            return true;
        }

        /// <summary>
        /// Originals are grouped by domain. A domain is standardized again when one of its originals
        /// is new or changed, or when an original that fed its standardized manifests changed or
        /// went away; standardized manifests that no original produces any more are deleted.
        /// </summary>
        public virtual async Task ProcessChangesToOriginalsAsync(CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                Dictionary<string, UpdateResultsItem> results = new Dictionary<string, UpdateResultsItem>();
                List<ModificationIndexItem> previousIndex = LoadModificationIndex();
                ILookup<string, ModificationIndexItem> previousItemsByOriginal = previousIndex.ToLookup(item => item.RelativeOriginalLocation.OriginalString);

                List<Uri> originals = EnumeratedOriginalManifests();
                Dictionary<Uri, string> relativeLocations = originals.ToDictionary(uri => uri, uri => OriginalManifestsDirectory.MakeRelativeUriUnescaped(uri).OriginalString);
                // Plist dates keep whole seconds only, so times are compared and stored as ticks.
                Dictionary<Uri, long> modificationTimes = originals.ToDictionary(uri => uri, uri => File.GetLastWriteTimeUtc(uri.LocalPath).Ticks);
                HashSet<string> currentOriginals = originals.Select(uri => relativeLocations[uri] + "|" + modificationTimes[uri]).ToHashSet();

                HashSet<Uri> changedOriginals = originals.Where(uri => !previousItemsByOriginal[relativeLocations[uri]].Any(item => item.ModificationTime.Ticks == modificationTimes[uri])).ToHashSet();
                HashSet<string?> outputsOfChangedOrRemoved = previousIndex
                    .Where(item => !currentOriginals.Contains(item.RelativeOriginalLocation.OriginalString + "|" + item.ModificationTime.Ticks))
                    .Select(item => item.RelativeStandardizedLocation?.OriginalString)
                    .Where(location => location != null)
                    .ToHashSet();

                Dictionary<Uri, Dictionary<string, object>> manifests = LoadManifests(originals);
                StandardizationSettings settings = new StandardizationSettings
                {
                    HidePayloadTopLevelKeys = true,
                    SortOrder = GlobalConstants.SectionSortOrder,
                    ScrubThirdPartyPlaceholders = true,
                    IconSearchDirectories = new List<Uri> { OriginalManifestsDirectory },
                    SupportSearchDirectory = OriginalManifestsDirectory,
                };

                List<ModificationIndexItem> index = new List<ModificationIndexItem>();
                foreach (IGrouping<string?, Uri> domainOriginals in originals.GroupBy(uri => manifests.GetValueOrDefault(uri)?.Get("pfm_domain") as string))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    bool isAffected = domainOriginals.Any(uri => changedOriginals.Contains(uri) || previousItemsByOriginal[relativeLocations[uri]].Any(item => outputsOfChangedOrRemoved.Contains(item.RelativeStandardizedLocation?.OriginalString)));
                    if (!isAffected)
                    {
                        index.AddRange(domainOriginals.SelectMany(uri => previousItemsByOriginal[relativeLocations[uri]]));
                        continue;
                    }

                    // Originals without a domain, or that cannot be read, are indexed with no
                    // standardized location so that they are not processed again until they change.
                    Dictionary<Uri, Dictionary<string, object>> standardized = new Dictionary<Uri, Dictionary<string, object>>();
                    if (domainOriginals.Key != null)
                    {
                        StandardizationItem item = new StandardizationItem { OriginalManifests = domainOriginals.ToDictionary(uri => uri, uri => manifests[uri]) };
                        standardized = StandardizeManifests(new List<StandardizationItem> { item }, settings, StandardizedManifestsDirectory);
                    }

                    foreach (Uri originalUri in domainOriginals)
                    {
                        IEnumerable<Uri?> standardizedLocations = standardized.Count > 0 ? standardized.Keys.Select(uri => (Uri?)StandardizedManifestsDirectory.MakeRelativeUriUnescaped(uri)) : new Uri?[] { null };
                        index.AddRange(standardizedLocations.Select(location => new ModificationIndexItem
                        {
                            RelativeOriginalLocation = new Uri(relativeLocations[originalUri], UriKind.Relative),
                            RelativeStandardizedLocation = location!,
                            ModificationTime = new DateTime(modificationTimes[originalUri], DateTimeKind.Utc),
                        }));
                    }

                    foreach (Dictionary<string, object> manifest in standardized.Values)
                    {
                        string domain = (string)manifest["pfm_domain"];
                        results[domain] = new UpdateResultsItem
                        {
                            Status = UpdateResultsItem.UpdateStatuses.Updated,
                            Domain = domain,
                            FileModificationDate = new DateTime(domainOriginals.Max(uri => modificationTimes[uri]), DateTimeKind.Utc),
                            ModificationTime = manifest.Get("pfm_cydatra_last_modification") as DateTime?,
                        };
                    }
                }

                HashSet<string?> keptLocations = index.Select(item => item.RelativeStandardizedLocation?.OriginalString).ToHashSet();
                List<Uri> staleManifests = previousIndex
                    .Select(item => item.RelativeStandardizedLocation?.OriginalString)
                    .Where(location => location != null && !keptLocations.Contains(location))
                    .Distinct()
                    .Select(location => new Uri(StandardizedManifestsDirectory, location))
                    .ToList();
                foreach (Dictionary<string, object> staleManifest in LoadManifests(staleManifests).Values)
                {
                    if (staleManifest.Get("pfm_domain") is string domain && !results.ContainsKey(domain))
                    {
                        results[domain] = new UpdateResultsItem { Status = UpdateResultsItem.UpdateStatuses.Removed, Domain = domain };
                    }
                }
                SafelyRemoveLocalStorageFiles(staleManifests);

                SaveModificationIndex(index);
                Status.LastResults = results;
            }, cancellationToken);
        }

        /// <summary>
        /// Runs the standardization steps over each item into the output directory: the item's
        /// originals are merged into ManifestToStandardize (unless it is already set), a
        /// multi-platform manifest is split into one manifest per platform, third-party manifests
        /// are converted, then the category, support file, icon, sort priority and the settings'
        /// key handling are applied and dangling references pruned. Each manifest is written as
        /// "domain.plist" ("Configuration" for the general configuration, "domain-platform.plist"
        /// for a split); items without a string pfm_domain write nothing. Support files are searched
        /// in supportSearchDirectories when given, else in the settings' SupportSearchDirectory.
        /// Returns each written file with its manifest.
        /// </summary>
        internal static Dictionary<Uri, Dictionary<string, object>> StandardizeManifests(List<StandardizationItem> items, StandardizationSettings settings, Uri outputDirectory, List<Uri>? supportSearchDirectories = null)
        {
            GenericSupport genericSupport = new GenericSupport
            {
                IconSearchDirectoryUris = settings.IconSearchDirectories,
                SortOrder = settings.SortOrder,
                ScrubThirdPartyPlaceholders = settings.ScrubThirdPartyPlaceholders,
                HidePayloadTopLevelKeys = settings.HidePayloadTopLevelKeys,
            };
            List<Uri> supportSearchDirectoryUris = supportSearchDirectories ?? (settings.SupportSearchDirectory is Uri supportSearchDirectory ? new List<Uri> { supportSearchDirectory } : new List<Uri>());
            Dictionary<Uri, Dictionary<string, object>> written = new Dictionary<Uri, Dictionary<string, object>>();

            Directory.CreateDirectory(outputDirectory.LocalPath);

            foreach (StandardizationItem item in items)
            {
                // Merged while the third-party platform keys that the merger and splitter read are
                // still there.
                List<Dictionary<string, object>> originalManifests = item.OriginalManifests?.Values.ToList() ?? new List<Dictionary<string, object>>();
                item.ManifestToStandardize ??= originalManifests.Count > 1 ? ManifestMerger.MergeManifests(originalManifests) : originalManifests.FirstOrDefault();
                if (item.ManifestToStandardize == null) { continue; }

                Dictionary<string, Dictionary<string, object>> splits = DomainSplitter.SplitManifestByPlatform(item.ManifestToStandardize);
                if (splits.Count < 2)
                {
                    splits = new Dictionary<string, Dictionary<string, object>> { [""] = item.ManifestToStandardize };
                }

                foreach ((string platform, Dictionary<string, object> split) in splits)
                {
                    Dictionary<string, object> manifest = ThirdPartyManifest.ContainsThirdPartyExtendedMarkers(split) ? ThirdPartyManifest.ConvertToCydaTra(split) : split;

                    genericSupport.ProcessPreSupportMerge(manifest, item.Category);
                    if (SupportMerger.Merge(manifest, supportSearchDirectoryUris) is not Dictionary<string, object> supportedManifest) { continue; }
                    genericSupport.ProcessPostSupportMerge(supportedManifest);

                    // Pruning comes last, after splitting and support files may have removed the
                    // subkeys that references point to.
                    NSDictionary standardizedManifest = (NSDictionary)NSObject.Wrap(PFMSerialization.PlistCompatibleDictionary(supportedManifest));
                    new ManifestPruner(standardizedManifest).Prune();

                    string domain = (string)supportedManifest["pfm_domain"];
                    string fileName = (domain == GlobalConstants.GeneralConfigurationDomainString ? GlobalConstants.GeneralConfigurationFileNameDomainString : domain)
                        + (platform.Length > 0 ? "-" + platform : "") + "." + GlobalConstants.PlistFileExtension;
                    Uri fileUri = new Uri(outputDirectory, fileName);

                    PropertyListParser.SaveAsXml(standardizedManifest, new FileInfo(fileUri.LocalPath));
                    written[fileUri] = standardizedManifest.ToDictionary();
                }
            }

            return written;
        }

        /// <summary>
        /// A missing or unreadable index gives an empty one, so every original counts as new.
        /// </summary>
        private List<ModificationIndexItem> LoadModificationIndex()
        {
            NSArray? indexArray = null;
            try
            {
                indexArray = PropertyListParser.Parse(ModificationIndexUri.LocalPath) as NSArray;
            }
            catch { }

            if (indexArray == null) { return new List<ModificationIndexItem>(); }

            return indexArray.OfType<NSDictionary>().Select(dictionary => dictionary.ToDictionary())
                .Where(entry => entry.Get(nameof(ModificationIndexItem.RelativeOriginalLocation)) is string && entry.Get(nameof(ModificationIndexItem.ModificationTime)) is long)
                .Select(entry => new ModificationIndexItem
                {
                    RelativeOriginalLocation = new Uri((string)entry[nameof(ModificationIndexItem.RelativeOriginalLocation)], UriKind.Relative),
                    RelativeStandardizedLocation = entry.Get(nameof(ModificationIndexItem.RelativeStandardizedLocation)) is string location ? new Uri(location, UriKind.Relative) : null!,
                    ModificationTime = new DateTime((long)entry[nameof(ModificationIndexItem.ModificationTime)], DateTimeKind.Utc),
                }).ToList();
        }

        private void SaveModificationIndex(List<ModificationIndexItem> index)
        {
            List<object> indexArray = index.Select(item =>
            {
                Dictionary<string, object> entry = new Dictionary<string, object>
                {
                    [nameof(ModificationIndexItem.RelativeOriginalLocation)] = item.RelativeOriginalLocation.OriginalString,
                    [nameof(ModificationIndexItem.ModificationTime)] = item.ModificationTime.Ticks,
                };
                if (item.RelativeStandardizedLocation != null)
                {
                    entry[nameof(ModificationIndexItem.RelativeStandardizedLocation)] = item.RelativeStandardizedLocation.OriginalString;
                }
                return (object)entry;
            }).ToList();

            Directory.CreateDirectory(LocalStorageRootDirectory.LocalPath);
            PropertyListParser.SaveAsXml(NSObject.Wrap(indexArray), new FileInfo(ModificationIndexUri.LocalPath));
        }
    }
}
