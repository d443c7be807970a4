/*
 * Exception types raised or recorded in a repository's status when a check fails. Most derive from
 * RepositoryInvalidatingException, so a catch on that type also catches them. The three GitHub
 * request failures derive from Exception directly and fall outside such a catch. Only the two
 * null-URI types carry a default message.
 */
using System;

namespace NORSANEX.Manifests
{
    /// <summary>
    /// Common base; its message constructor lets subclasses supply fixed text.
    /// </summary>
    public class RepositoryInvalidatingException : Exception
    {
        public RepositoryInvalidatingException() : base() { }

        public RepositoryInvalidatingException(string message) : base(message) { }
    }

    public class RepositoryLocalStorageUriNullException : RepositoryInvalidatingException
    {
        private static readonly string DefaultMessage = "Provided repository local storage URI cannot be Null.";

        public RepositoryLocalStorageUriNullException() : base(DefaultMessage) { }
    }

    public class RepositoryNoStandardizedManifestsException : RepositoryInvalidatingException
    {
        public RepositoryNoStandardizedManifestsException() : base() { }
    }

    public class RepositoryNoGeneralConfigurationManifestException : RepositoryInvalidatingException
    {
        public RepositoryNoGeneralConfigurationManifestException() : base() { }
    }

    public class RepositoryModificationIndexDoesNotExistException : RepositoryInvalidatingException
    {
        public RepositoryModificationIndexDoesNotExistException() : base() { }
    }

    public class RepositoryOriginalFolderDoesNotExistException : RepositoryInvalidatingException
    {
        public RepositoryOriginalFolderDoesNotExistException() : base() { }
    }

    public class RepositoryOriginalFolderEmptyException : RepositoryInvalidatingException
    {
        public RepositoryOriginalFolderEmptyException() : base() { }
    }

    /// <summary>
    /// Thrown by the GitHub repository constructor when given no address, rather than being
    /// recorded in status.
    /// </summary>
    public class RepositoryAddressUriNullException : RepositoryInvalidatingException
    {
        private static readonly string DefaultMessage = "Provided repository address URI cannot be Null.";

        public RepositoryAddressUriNullException() : base(DefaultMessage) { }
    }

    /// <summary>
    /// Added to Status.Exceptions, not thrown, when IsAddressValid rejects the address at check
    /// time.
    /// </summary>
    public class RepositoryAddressIsInvalidException: RepositoryInvalidatingException
    {
        public RepositoryAddressIsInvalidException() : base() { }
    }

    /// <summary>
    /// Added to Status.Exceptions, not thrown, when IsBranchNameValid rejects the branch at check
    /// time.
    /// </summary>
    public class RepositoryBranchNameIsInvalidException: RepositoryInvalidatingException
    {
        public RepositoryBranchNameIsInvalidException() : base() { }
    }

    public class RepositoryNoGitHubIndexUriException: RepositoryInvalidatingException
    {
        public RepositoryNoGitHubIndexUriException() : base() { }
    }

    /// <summary>
    /// Raised for any unsuccessful index response other than 404 or 408.
    /// </summary>
    public class RepositoryGitHubRequestFailedException : Exception
    {
        public RepositoryGitHubRequestFailedException() : base() { }
    }

    public class RepositoryGitHubCouldNotFindException : Exception
    {
        public RepositoryGitHubCouldNotFindException() : base() { }
    }

    public class RepositoryGitHubTimedOut : Exception
    {
        public RepositoryGitHubTimedOut() : base() { }
    }

    /// <summary>
    /// Raised when the downloaded index is not a property-list dictionary; the check then marks the
    /// repository Invalid.
    /// </summary>
    public class RepositoryParsingDownloadedIndexFailedException : RepositoryInvalidatingException
    {
        public RepositoryParsingDownloadedIndexFailedException() : base() { }
    }
}
