/*
 * Serves manifests from a local folder of originals instead of downloading them. A
 * FileSystemWatcher on that folder starts an update check whenever a property-list file under it
 * is created, changed, deleted or renamed. Each check confirms the folder exists and holds
 * originals, then processes them and checks for manifest errors.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Claunia.PropertyList;

namespace NORSANEX.Manifests
{
    public class LocalManifestRepository : UpdatingManifestRepository
    {
        /// <summary>
        /// Normalized by Utilities.FastenDirectoryUri in the constructor.
        /// </summary>
        private Uri originalManifestsDirectory;
        public override Uri OriginalManifestsDirectory
        {
            get
            {
                return originalManifestsDirectory;
            }
        }

        private FileSystemWatcher FileSystemWatcher;

        /// <summary>
        /// Needs at least one standardized manifest and the modification index file on disk.
        /// </summary>
        public bool IsReadyAsOverride
        {
            get
            {
                if (EnumerateStandardizedManifests().Count < 1) { return false; }

                Uri lastModificationIndexUri = ModificationIndexUri;
                if (lastModificationIndexUri == null) { return false; }

                return File.Exists(lastModificationIndexUri.LocalPath);
            }
        }

        private bool isProfileManifestsRepository;
        public override bool IsProfileManifestsRepository
        {
            get { return isProfileManifestsRepository; }
        }

        public LocalManifestRepository(Uri localStorageRootDirectory, Uri originalManifestsLocation) : base(localStorageRootDirectory)
        {
            originalManifestsDirectory = Utilities.FastenDirectoryUri(originalManifestsLocation);
            // Computed once at construction; later changes to the folder do not update it.
            isProfileManifestsRepository = CheckIfProfileManifestsRepository();

            // Only file-name and last-write changes to property-list files, including those in
            // subdirectories, raise events, and all four event kinds lead to the same
            // InitiateUpdatesCheck call.
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();

            fileSystemWatcher.Path = OriginalManifestsDirectory.LocalPath;
            fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            fileSystemWatcher.Filter = "*." + GlobalConstants.PlistFileExtension;
            fileSystemWatcher.IncludeSubdirectories = true;

            fileSystemWatcher.Changed += OnOriginalManifestsDirectoryChanged;
            fileSystemWatcher.Created += OnOriginalManifestsDirectoryChanged;
            fileSystemWatcher.Deleted += OnOriginalManifestsDirectoryChanged;
            fileSystemWatcher.Renamed += OnOriginalManifestsDirectoryRenamed;

            fileSystemWatcher.EnableRaisingEvents = true;

            // Kept in a field so the watcher stays referenced for the repository's lifetime.
            this.FileSystemWatcher = fileSystemWatcher;
        }

        /// <summary>
        /// Returns false when the index file is missing, fails to parse, or has a root that is not
        /// a dictionary.
        /// </summary>
        private bool CheckIfProfileManifestsRepository()
        {
            // semi-arbitrary simple check to see if the "Manifests/index" path exists and contains a dictionary

            Uri theIndexUri = UriUnderOriginal("Manifests", "index");
            if(!File.Exists(theIndexUri.LocalPath))
            {
                return false;
            }

            object propertyList;
            try
            {
                propertyList = PropertyListParser.Parse(theIndexUri.LocalPath);
            }
            catch
            {
                return false;
            }

            return propertyList is NSDictionary;
        }

        /// <summary>
        /// A missing or empty originals folder is recorded as an exception and ends the check.
        /// Failures in processing or error checking are recorded, and the check still continues to
        /// SetStatusToNotUpdating.
        /// </summary>
        public async override Task CheckForUpdatesAndUpdateAsync(CancellationToken cancellationToken)
        {
            using IDisposable runningCheck = await WaitForRunningCheckAsync();

            Status.IsCheckingForUpdates = true;
            Status.Exceptions.Clear();

            if (!System.IO.Directory.Exists(OriginalManifestsDirectory.LocalPath))
            {
                Status.Exceptions.Add(new RepositoryOriginalFolderDoesNotExistException());

                SetStatusToNotUpdating(cancellationToken);

                return;
            }

            if (EnumeratedOriginalManifests().Count < 1)
            {
                Status.Exceptions.Add(new RepositoryOriginalFolderEmptyException());

                SetStatusToNotUpdating(cancellationToken);

                return;
            }

            try
            {
                await ProcessChangesToOriginalsAsync(cancellationToken);
            }
            catch(Exception exception)
            {
                Status.Exceptions.Add(exception);
            }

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

        private void OnOriginalManifestsDirectoryChanged(object source, FileSystemEventArgs e)
        {
            InitiateUpdatesCheck(); 
        }

        private void OnOriginalManifestsDirectoryRenamed(object source, RenamedEventArgs e)
        {
            InitiateUpdatesCheck();
        }
    }

}
