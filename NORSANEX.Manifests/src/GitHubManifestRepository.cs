/*
 * Keeps a local mirror of a manifests repository hosted on GitHub. An update check validates the
 * repository address and branch, downloads the remote "Manifests/index" property list from the
 * raw-content host, and compares it with the standardized index saved after the last completed
 * download. That comparison picks out new or newer entries and entries that have vanished.
 * DownloadUpdatesAsync then fetches the changed files into the local originals directory, deletes
 * the vanished ones, runs the base processing of originals, and only at the end rewrites the
 * standardized index, so that file marks a completed download. The raw downloaded text is carried
 * between the two calls in an instance field, so CheckForUpdatesAsync must run before
 * DownloadUpdatesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Claunia.PropertyList;
using NORSANEX.Manifests.Serialization;
using static NORSANEX.Manifests.GitHubRepositoryStatus;

namespace NORSANEX.Manifests
{
    public class GitHubManifestRepository: UpdatingManifestRepository
    {
        /// <summary>
        /// Reinterprets the base status. The constructor stores a GitHubRepositoryStatus, so the
        /// cast in the getter holds as long as base.Status is not replaced with another type.
        /// </summary>
        public new GitHubRepositoryStatus Status
        {
            get { return (GitHubRepositoryStatus)base.Status; }
            set { base.Status = value; }
        }

        /// <summary>
        /// One client is shared by every instance for the index fetch and for all file downloads.
        /// </summary>
        public static readonly HttpClient HttpClient = new HttpClient();
        /// <summary>
        /// Root of the raw-content host that downloads are made from (with a trailing slash); the
        /// repository's "owner/repo/branch/" is resolved against it.
        /// </summary>
        public static Uri UserContentHostUri { get; set; } = new Uri("https://raw.githubusercontent.com/");
        /// <summary>
        /// Web address of the repository page, expected as the host github.com plus "/owner/repo";
        /// IsAddressValid decides whether it is usable.
        /// </summary>
        public Uri RepositoryAddress { get; private set; }
        /// <summary>
        /// Branch used in raw-content and commit-log addresses; the constructor falls back to
        /// DefaultBranchName when given null.
        /// </summary>
        public string Branch;
        public Uri UserContentRootUri
        {
            get
            {
                // Only GitHub web hosts map to the raw-content layout; for any other host this
                // address, and every address built on it, is null. Example: path "/owner/repo" and
                // branch "master" give "owner/repo/master/" resolved under UserContentHostUri. The
                // trailing slashes make each relative resolution append to the path rather than
                // replace its last segment.
                if (RepositoryAddress.Host == "github.com" || RepositoryAddress.Host == "www.github.com")
                {
                    return new Uri(new Uri(UserContentHostUri, RepositoryAddress.PathAndQuery.Trim('/') + "/"), Branch.Trim('/') + "/");
                }

                return null;
            }
        }
        /// <summary>
        /// Remote index listing every manifest; it is the only file CheckForUpdatesAsync requests
        /// before deciding what else to download.
        /// </summary>
        public Uri ManifestsIndexUri
        {
            get
            {
                if(UserContentRootUri != null)
                {
                    return new Uri(UserContentRootUri, "Manifests/index");
                }

                return null;
            }
        }

        /// <summary>
        /// Remote icons index under the same root; null whenever the root is null.
        /// </summary>
        public Uri IconsIndexUri
        {
            get
            {
                if (UserContentRootUri != null)
                {
                    return new Uri(UserContentRootUri, "Icons/index");
                }

                return null;
            }
        }

        /// <summary>
        /// Downloaded files are saved under "local-originals/" inside the local storage root,
        /// mirroring their repository paths.
        /// </summary>
        public override Uri OriginalManifestsDirectory
        {
            get
            {
                return UriUnderRoot("local-originals/");
            }
        }

        /// <summary>
        /// Local copy of the raw downloaded index, written at the start of DownloadUpdatesAsync.
        /// </summary>
        public Uri OriginalIndexUri
        {
            get
            {
                return UriUnderOriginal("index");
            }
        }

        /// <summary>
        /// Copy of the downloaded index, written only after all downloads and processing finish.
        /// CheckForUpdatesAsync diffs against it, and IsReady requires it to exist.
        /// </summary>
        public virtual Uri StandardizedIndexUri
        {
            get
            {
                return UriUnderRoot("standardized-index" + "." + GlobalConstants.PlistFileExtension);
            }
        }

        /// <summary>
        /// Property-list file that persists the LastUpdates record; ProcessChangesToOriginalsAsync
        /// writes it and the constructor reads it back.
        /// </summary>
        private Uri LastUpdatesUri
        {
            get
            {
                return UriUnderRoot(Path.ChangeExtension("last-updates", GlobalConstants.PlistFileExtension));
            }
        }

        /// <summary>
        /// Raw text of the last fetched index. CheckForUpdatesAsync sets it even when the text
        /// later fails to parse, and DownloadUpdatesAsync does nothing while it is null.
        /// </summary>
        private string LastDownloadedIndex;
        /// <summary>
        /// Parsed form of that index, set only when parsing succeeds.
        /// </summary>
        private List<IndexItem> LastDownloadedIndexProcessed;
        public LastUpdates LastUpdates;

        public override bool IsReady
        {
            get
            {
                // Beyond the base conditions, readiness needs a valid address and branch plus a
                // standardized index on disk, which exists only after a download has finished.
                if (!base.IsReady) { return false; }

                Uri lastStandardizedIndexUri = StandardizedIndexUri;
                if (lastStandardizedIndexUri == null) { return false; }

                if (!IsAddressValid(RepositoryAddress.AbsoluteUri) || !IsBranchNameValid(Branch))
                {
                    return false;
                }

                return File.Exists(lastStandardizedIndexUri.LocalPath);
            }
        }

        public override bool IsProfileManifestsRepository
        {
            get { return true; }
        }

        public Uri CommitLogUri
        {
            get
            {
                // Builds the commit list path on the web host; for example, "/owner/repo" with
                // branch "main" gives "owner/repo/commits/main".
                Uri rootUri = RepositoryAddress;
                string branch = Branch;
                if (rootUri == null || branch == null) { return null; }

                UriBuilder builder = new UriBuilder(rootUri);
                builder.Path = String.Join("/", builder.Path.Trim('/'), "commits", branch);
                return builder.Uri;
            }
        }

        public GitHubManifestRepository(Uri localStorageRootDirectory, string repositoryAddress) : this(localStorageRootDirectory, new Uri(repositoryAddress), null) {}

        public GitHubManifestRepository(Uri localStorageRootDirectory, string repositoryAddress, string branch) : this(localStorageRootDirectory, new Uri(repositoryAddress), branch) {}

        public GitHubManifestRepository(Uri localStorageRootDirectory, Uri repositoryAddress, string branch) : base(localStorageRootDirectory)
        {
            Status = new GitHubRepositoryStatus();

            Uri usedRepositoryAddress;
            // A null address throws here. Addresses that fail IsAddressValid are accepted and
            // reported later by CheckForUpdatesAndUpdateAsync instead.
            if(repositoryAddress != null)
            {
                usedRepositoryAddress = repositoryAddress;
            }
            else
            {
                throw new RepositoryAddressUriNullException();
            }

            // Created up front so the original index can be written into it later without further
            // checks.
            if(!Directory.Exists(OriginalManifestsDirectory.LocalPath))
            {
                Directory.CreateDirectory(OriginalManifestsDirectory.LocalPath);
            }

            RepositoryAddress = usedRepositoryAddress;
            Branch = branch ?? DefaultBranchName;

            // Restores the LastUpdates record saved by an earlier run. A missing or unreadable
            // file, or a root that is not a dictionary, leaves LastUpdates null.
            object propertyList = null;
            try
            {
                propertyList = PropertyListParser.Parse(LastUpdatesUri.LocalPath);
            }
            catch { }
            if (propertyList is NSDictionary parsedLastUpdates)
            {
                LastUpdates = Manifests.LastUpdates.FromPropertyList(parsedLastUpdates.ToDictionary());
            }
        }

        /// <summary>
        /// Holds the disposable returned by WaitForRunningCheckAsync for the whole method. Each
        /// exit path calls SetStatusToNotUpdating. ValidationStatus becomes Valid only once the
        /// remote index was fetched and parsed, and Invalid when that step throws.
        /// </summary>
        public async override Task CheckForUpdatesAndUpdateAsync(CancellationToken cancellationToken)
        {
            using IDisposable runningCheck = await WaitForRunningCheckAsync();

            Status.IsCheckingForUpdates = true;
            Status.ValidationStatus = ValidationStatuses.NotValidated;
            // Exceptions from the previous run are cleared so the list reflects only this check.
            Status.Exceptions.Clear();

            if (!IsAddressValid(RepositoryAddress.AbsoluteUri))
            {
                Status.Exceptions.Add(new RepositoryAddressIsInvalidException());

                SetStatusToNotUpdating(cancellationToken);
                
                return;
            }

            if (!IsBranchNameValid(Branch))
            {
                Status.Exceptions.Add(new RepositoryBranchNameIsInvalidException());

                SetStatusToNotUpdating(cancellationToken);

                return;
            }

            // Local originals are processed before the network is contacted; any failure here is
            // ignored so it cannot block the download.
            try
            {
                await ProcessChangesToOriginalsAsync(cancellationToken);
            }
            catch { }

            Dictionary<string, object> updatesInfo;
            try
            {
                updatesInfo = await CheckForUpdatesAsync();
            }
            catch (Exception exception)
            {
                Status.Exceptions.Add(exception);

                SetStatusToNotUpdating(cancellationToken);

                Status.ValidationStatus = ValidationStatuses.Invalid;

                return;
            }
            Status.ValidationStatus = ValidationStatuses.Valid;

            // A missing key, or a value of another type, becomes an empty list. This lets
            // DownloadAll results, which carry no EliminatedFilePaths, and delta results take the
            // same path.
            updatesInfo.TryGetValue("UpdatesAvailable", out object updatesAvailable); // List<IndexItem>
            List<IndexItem> indexItemsHavingAvailableUpdate = updatesAvailable as List<IndexItem> ?? new List<IndexItem>();
            updatesInfo.TryGetValue("EliminatedFilePaths", out object eliminatedFilePathsObject); // List<string>
            List<string> eliminatedFilePaths = eliminatedFilePathsObject as List<string> ?? new List<string>();

            // When nothing changed and nothing was removed, no download happens and the
            // standardized index stays as it was.
            if (indexItemsHavingAvailableUpdate.Count() > 0 || eliminatedFilePaths.Count > 0)
            {
                try
                {
                    await DownloadUpdatesAsync(indexItemsHavingAvailableUpdate, eliminatedFilePaths, cancellationToken);
                }
                catch (Exception exception)
                {
                    Status.Exceptions.Add(exception);

                    SetStatusToNotUpdating(cancellationToken);

                    return;
                }
            }

            // Error checking runs even when nothing was downloaded; its exception is recorded and
            // the status is still reset.
            try
            {
                CheckForManifestErrors();
            }
            catch(Exception exception)
            {
                Status.Exceptions.Add(exception);
            }

            SetStatusToNotUpdating(cancellationToken);
        }

        /// <summary>
        /// Returns a dictionary keyed "UpdatesAvailable" (List&lt;IndexItem&gt;),
        /// "EliminatedFilePaths" (List&lt;string&gt;, delta only) and "UpdateKind". Without a
        /// usable standardized index the whole remote index counts as available ("DownloadAll");
        /// otherwise the two parsed indexes are diffed ("DownloadDelta"). Failing to reach or parse
        /// the remote index throws rather than returns.
        /// </summary>
        public async Task<Dictionary<string, object>> CheckForUpdatesAsync()
        {
            Dictionary<string, object> updates = new Dictionary<string, object>();

            Uri theManifestsIndexUri = ManifestsIndexUri;
            if (theManifestsIndexUri == null)
            {
                throw new RepositoryNoGitHubIndexUriException();
            }

            using HttpResponseMessage response = await HttpClient.GetAsync(theManifestsIndexUri);
            // 404 and 408 map to dedicated exceptions; every other unsuccessful status maps to
            // RepositoryGitHubRequestFailedException.
            if (!response.IsSuccessStatusCode)
            {
                if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    throw new RepositoryGitHubCouldNotFindException();
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    throw new RepositoryGitHubTimedOut();
                }
                else
                {
                    throw new RepositoryGitHubRequestFailedException();
                }
                
            }
            string downloadedIndex = await response.Content.ReadAsStringAsync();

            LastDownloadedIndex = downloadedIndex;
            List<IndexItem> downloadedIndexProcessed = ProcessIndex(downloadedIndex);
            if (downloadedIndexProcessed == null)
            {
                throw new RepositoryParsingDownloadedIndexFailedException();
            }
            LastDownloadedIndexProcessed = downloadedIndexProcessed;

            Uri theStandardizedIndexUri = StandardizedIndexUri;
            // An empty dictionary here is treated by the caller as having no updates.
            if (theStandardizedIndexUri == null) { return updates; }

            if (!File.Exists(theStandardizedIndexUri.LocalPath))
            {
                updates["UpdatesAvailable"] = LastDownloadedIndexProcessed;
                updates["UpdateKind"] = "DownloadAll";
                return updates;
            }

            string loadedIndex;
            using (StreamReader reader = new StreamReader(StandardizedIndexUri.LocalPath, Encoding.UTF8))
            {
                loadedIndex = await reader.ReadToEndAsync();
            }
            // A corrupt local index is treated like a missing one, so everything is downloaded
            // again.
            List<IndexItem> loadedIndexProcessed = ProcessIndex(loadedIndex);
            if (loadedIndexProcessed == null)
            {
                updates["UpdatesAvailable"] = LastDownloadedIndexProcessed;
                updates["UpdateKind"] = "DownloadAll";
                return updates;
            }

            // Example: local paths {a, b} and remote paths {b, c}, with b unchanged and present
            // locally, give available {c} and eliminated {a}.
            updates["UpdatesAvailable"] = ChangedIndexItems(downloadedIndexProcessed, loadedIndexProcessed);
            updates["EliminatedFilePaths"] = EliminatedIndexItemPaths(downloadedIndexProcessed, loadedIndexProcessed);
            updates["UpdateKind"] = "DownloadDelta";

            return updates;
        }

        /// <summary>
        /// Saves the raw index as the original index, then starts all downloads concurrently while
        /// eliminated files are removed. After every download finishes and the originals are
        /// processed, the same index text is written as the new standardized index.
        /// </summary>
        public async Task DownloadUpdatesAsync(List<IndexItem> indexItemsHavingAvailableUpdate, List<string> eliminatedFilePaths, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (LastDownloadedIndex == null) { return; }

            // Deleting the standardized index first means an interrupted or failed run leaves
            // IsReady false and makes the next CheckForUpdatesAsync choose DownloadAll.
            File.Delete(StandardizedIndexUri.LocalPath);
            using (StreamWriter writer = new StreamWriter(OriginalIndexUri.LocalPath, false, Encoding.UTF8))
            {
                await writer.WriteAsync(LastDownloadedIndex);
            }

            List<Task> tasks = new List<Task>();

            foreach (IndexItem item in indexItemsHavingAvailableUpdate)
            {
                // Each index path is resolved against the raw-content root to download it and
                // against the originals directory to save it, so the repository's layout is
                // mirrored locally.
                Uri downloadAddress = new Uri(UserContentRootUri, item.Path);
                Uri savingLocation = UriUnderOriginal(item.Path);

                tasks.Add(DownloadIndividualFileAsync(downloadAddress, savingLocation, cancellationToken));
            }

            if (eliminatedFilePaths != null)
            {
                List<Uri> unnecessaryFiles = eliminatedFilePaths.Select(eliminatedFilePath => UriUnderOriginal(eliminatedFilePath)).ToList();
                SafelyRemoveLocalStorageFiles(unnecessaryFiles);
            }

            // A non-success status is skipped silently inside DownloadIndividualFileAsync. Only
            // thrown exceptions, such as request errors or cancellation, surface here, and they
            // abort before the standardized index is written.
            await Task.WhenAll(tasks);

            cancellationToken.ThrowIfCancellationRequested();

            await ProcessChangesToOriginalsAsync(cancellationToken);

            using (StreamWriter writer = new StreamWriter(StandardizedIndexUri.LocalPath, false, Encoding.UTF8))
            {
                await writer.WriteAsync(LastDownloadedIndex);
            }
        }

        /// <summary>
        /// Writes one file, replacing any existing copy. A target outside the local storage root,
        /// or a non-success response, leaves the file untouched without error.
        /// </summary>
        private async Task DownloadIndividualFileAsync(Uri downloadAddress, Uri savingLocation, CancellationToken cancellationToken)
        {
            // Saving paths come from index entries, so any path resolving outside the local
            // storage root is refused.
            if (!savingLocation.LocalPath.StartsWith(LocalStorageRootDirectory.LocalPath))
            {
                return;
            }

            using HttpResponseMessage response = await HttpClient.GetAsync(downloadAddress, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            using Stream contentStream = await response.Content.ReadAsStreamAsync();
            // Creates the parent directory so nested repository paths can be saved.
            Uri savingDirectoryUri = new Uri(Utilities.FastenDirectoryPath(Path.GetDirectoryName(savingLocation.LocalPath)));
            if (!Directory.Exists(savingDirectoryUri.LocalPath))
            {
                Directory.CreateDirectory(savingDirectoryUri.LocalPath);
            }

            using (FileStream fileStream = File.Create(savingLocation.LocalPath))
            {
                contentStream.Seek(0, SeekOrigin.Begin);
                await contentStream.CopyToAsync(fileStream);
            }
        }

        /// <summary>
        /// Expects a property-list dictionary of domains, each a dictionary of entries holding
        /// "path" (string), optional "modified" (date) and optional "version" (integer). Inner keys
        /// are ignored, and each item records its outer domain name. Returns null when the text
        /// does not parse or its root is not a dictionary. Malformed entries, paths rejected by
        /// IsRelativePathContained and the "ManagedPreferencesDeveloper" domain are skipped.
        /// </summary>
        public static List<IndexItem> ProcessIndex(string index)
        {
            object propertyList;
            try
            {
                propertyList = PropertyListParser.Parse(Encoding.UTF8.GetBytes(index));
            }
            catch
            {
                return null;
            }

            NSDictionary parsedPropertyList = propertyList as NSDictionary;
            if (parsedPropertyList == null) { return null; }

            List<IndexItem> processedIndex = new List<IndexItem>();

            foreach (KeyValuePair<string, object> entryDomainDictionaryPair in parsedPropertyList.ToDictionary())
            {
                if (entryDomainDictionaryPair.Key == "ManagedPreferencesDeveloper") { continue; }

                Dictionary<string, object> entryDomainDictionary = entryDomainDictionaryPair.Value as Dictionary<string, object>;
                if (entryDomainDictionary == null) { continue; }

                foreach (KeyValuePair<string, object> pathEntryDictionaryPair in entryDomainDictionary)
                {
                    Dictionary<string, object> entryDictionary = pathEntryDictionaryPair.Value as Dictionary<string, object>;
                    if (entryDictionary == null) { continue; }

                    DateTime? entryModified = null;
                    if (entryDictionary.TryGetValue("modified", out object modified) && modified is DateTime)
                    {
                        entryModified = (DateTime)modified;
                    }

                    string entryPath = entryDictionary.TryGetValue("path", out object path) ? path as string : null;
                    if (!IsRelativePathContained(entryPath)) { continue; }

                    long? entryVersion = null;
                    if (entryDictionary.TryGetValue("version", out object version) && version is long)
                    {
                        entryVersion = (long)version;
                    }

                    IndexItem entry = new IndexItem { indexDomain = entryDomainDictionaryPair.Key, Modified = entryModified, Path = entryPath, Version = entryVersion };
                    processedIndex.Add(entry);
                }
            }

            return processedIndex;
        }
           
        /// <summary>
        /// An item counts as changed when its path is new, its modified date is later than before,
        /// or no local original has that relative path, so deleted local copies are downloaded
        /// again. The lifted DateTime? comparison is false when either date is null, which leaves
        /// only the local-file test for such items. ToDictionary throws if the earlier index
        /// repeats a path.
        /// </summary>
        public List<IndexItem> ChangedIndexItems(List<IndexItem> recentIndex, List<IndexItem> earlierIndex)
        {
            List<IndexItem> changedIndexItems = new List<IndexItem>();

            Dictionary<string, IndexItem> earlierIndexDictionary = earlierIndex.ToDictionary(item => item.Path, item => item);
            // Relative paths of the local originals, in the same form as index paths so the two
            // can be compared.
            List<string> originalManifestNames = EnumeratedOriginalManifests().Select(originalManifestUri => OriginalManifestsDirectory.MakeRelativeUri(originalManifestUri).ToString()).ToList();

            foreach (IndexItem item in recentIndex)
            {
                if (!earlierIndexDictionary.TryGetValue(item.Path, out IndexItem earlierItem))
                {
                    changedIndexItems.Add(item);
                    continue;
                }

                if (item.Modified > earlierItem.Modified)
                {
                    changedIndexItems.Add(item);
                    continue;
                }
                else if (!originalManifestNames.Contains(item.Path))
                {
                    changedIndexItems.Add(item);
                    continue;
                }
            }

            return changedIndexItems;
        }

        /// <summary>
        /// After the base processing, a non-empty Status.LastResults is saved as a LastUpdates
        /// record stamped with the current local time. The record goes both into the field and, as
        /// an XML property list, to LastUpdatesUri. With no results, the previous record is kept.
        /// </summary>
        public async override Task ProcessChangesToOriginalsAsync(CancellationToken cancellationToken)
        {
            await base.ProcessChangesToOriginalsAsync(cancellationToken);

            if(Status.LastResults != null && Status.LastResults.Count > 0)
            {
                LastUpdates lastUpdates = new LastUpdates(DateTime.Now, Status.LastResults.Values.ToList());
                LastUpdates = lastUpdates;
                Dictionary<string, object> propertyList = lastUpdates.ToPropertyList();

                using (StreamWriter writer = new StreamWriter(LastUpdatesUri.LocalPath))
                {
                    await writer.WriteAsync(NSObject.Wrap(PFMSerialization.PlistCompatibleDictionary(propertyList)).ToXmlPropertyList());
                }
            }
        }

        /// <summary>
        /// Paths present in the earlier index but absent from the recent one, without duplicates.
        /// </summary>
        public static List<string> EliminatedIndexItemPaths(List<IndexItem> recentIndex, List<IndexItem> earlierIndex)
        {
            List<string> earlierPaths = earlierIndex.Select(indexItem => indexItem.Path).ToList();
            List<string> recentPaths = recentIndex.Select(indexItem => indexItem.Path).ToList();

            return earlierPaths.Except(recentPaths).ToList();
        }

        public static bool IsAddressValid(string address)
        {
            Uri uri;
            try
            {
                uri = new Uri(address);
            }
            catch
            {
                return false;
            }

            if(uri.IdnHost != "github.com" && uri.IdnHost != "www.github.com")
            {
                return false;
            }

            int segmentCount = uri.Segments.Count();
            if(segmentCount != 3)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects null or empty names and names that break the rules checked here: components
        /// ending in ".lock" or starting with ".", "..", spaces or the listed characters, control
        /// characters, leading, trailing or doubled slashes, a trailing ".", a backslash, or the
        /// name "@". Example: "feature/x" passes, while "feature/.x" and "feature/" fail.
        /// </summary>
        public static bool IsBranchNameValid(string branchName)
        {
            // https://stackoverflow.com/questions/12093748/how-do-i-check-for-valid-git-branch-names

            if (String.IsNullOrEmpty(branchName))
            {
                return false;
            }

            List<string> components = branchName.Split('/').ToList();
            List<char> disallowedCharacters = new List<char> { Convert.ToChar(127), ' ', '~', '^', ':', '?', '*', '[' };
            if (components.Any(segment => segment.EndsWith(".lock")) ||
                components.Any(segment => segment.StartsWith(".")) ||
                branchName.Contains("..") ||
                disallowedCharacters.Any(character => branchName.Contains(character)) ||
                branchName.Any(character => char.IsControl(character)) ||
                branchName.StartsWith("/") ||
                branchName.EndsWith("/") ||
                branchName.Contains("//") ||
                branchName.EndsWith(".") ||
                branchName == "@" ||
                branchName.Contains(@"\")
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Branch used when a constructor is given none.
        /// </summary>
        public static string DefaultBranchName
        {
            get { return "master"; }
        }
    }
}
