using System;

namespace NORSANEX.Manifests.CLI
{
	/*
	 *
	 * ManifestConverter Exception Types
	 * used to generate consistent user feedback in the context of file-in/file-out conversion.
	 * Most errors have a default description.
	 *
	 */

	public class CLIException(string errorMessage) : Exception
	{
		/// <summary>
		/// Carried separately from Exception.Message, which this type never sets, so callers should
		/// print this field.
		/// </summary>
		public string ErrorMessage = errorMessage;
		/// <summary>
		/// Every CLI error exits with 1 unless the two-argument constructor supplies another code.
		/// </summary>
		public int ExitCode = 1;

		public CLIException(string errorMessage, int exitCode) : this(errorMessage)
		{
			ExitCode = exitCode;
		}

	}

	public class InputLoadingFailedException(string inputName) : CLIException(string.Format(DefaultMessage, inputName))
	{
		private static readonly string DefaultMessage = "Failed to load input manifest {0}.";
	}
}
