/*
 * Command-line failures, each a CLIException subclass with a fixed message. The few that take an
 * argument insert it into the message with string.Format, as ManifestNotFoundException does with
 * the manifest path. Every one uses the one-argument base constructor, so ExitCode stays at its
 * default of 1. OperationSettings throws the plist, output-directory and nothing-to-do exceptions
 * while it loads its settings.
 */
namespace NORSANEX.Manifests.CLI
{
	internal class PlistNotFoundException : CLIException
	{
		public PlistNotFoundException() : base(DefaultMessage) { }
		/// <summary>
		/// Static readonly, so it is initialized before any constructor runs and is ready when it
		/// is passed to the base constructor; the same holds for every DefaultMessage below.
		/// </summary>
		private static readonly string DefaultMessage = "Could not find manifest-operations.plist.";
	}

	internal class ManifestNotFoundException : CLIException
	{
		/// <summary>
		/// Example: the path 'a/b.plist' yields the message 'Could not find manifest a/b.plist.'
		/// </summary>
		public ManifestNotFoundException(string manifestPath) : base(string.Format(DefaultMessage, manifestPath)) { }
		private static readonly string DefaultMessage = "Could not find manifest {0}.";
	}

	internal class PlistNotDictionaryException : CLIException
	{
		public PlistNotDictionaryException() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Could not find manifest-operations.plist";
	}

	internal class NoOutputDirectoryInPlistException : CLIException
	{
		public NoOutputDirectoryInPlistException() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Could not find 'output-directory' in the manifest operations Plist.";
	}

	/// <summary>
	/// OperationSettings throws this in two cases: when ManifestsToProcess is missing or not an
	/// array, and when that array holds no dictionary entries.
	/// </summary>
	internal class NothingToDoException : CLIException
	{
		public NothingToDoException() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Nothing to do.";
	}

	internal class SpecifiedWorkingDirectoryDoesNotExistException : CLIException
	{
		public SpecifiedWorkingDirectoryDoesNotExistException() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Specified working directory path does not exist.";
	}

	internal class MultipleArgumentsProvidedException : CLIException
	{
		public MultipleArgumentsProvidedException() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Only one argument, a path to a working directory, is supported.";
	}

	/// <summary>
	/// OperationSettings raises this when the resolved output path does not begin with the working
	/// directory's local path.
	/// </summary>
	internal class OutputDirectoryNotSubdirectoryOfWorking : CLIException
	{
		public OutputDirectoryNotSubdirectoryOfWorking() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "Output directory must be a subdirectory of the working directory.";
	}

	internal class NoInputPaths : CLIException
	{
		public NoInputPaths() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "No paths provided for input manifests.";
	}

	internal class InputAndOutputPathsMismatch : CLIException
	{
		public InputAndOutputPathsMismatch() : base(DefaultMessage) { }
		private static readonly string DefaultMessage = "When output paths are provided, the number of paths must match that of the input paths.";
	}

}
