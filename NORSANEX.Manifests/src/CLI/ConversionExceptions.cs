/*
 * Conversion failures, all deriving from ConversionException, which extends CLIException with an
 * optional InputName so the failing file can be reported apart from the message. Each subclass
 * formats a static default message with its arguments. Most also pass the input name through the
 * two-argument constructor, so InputName is set. BadOutputFormatException and
 * ConversionNotSupported go through the one-argument constructor, which leaves InputName null.
 * Like their base, all keep ExitCode at 1.
 */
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

	public class ConversionException(string errorMessage) : CLIException(errorMessage)
	{
		/// <summary>
		/// Stays null unless the two-argument constructor ran; that constructor assigns it after
		/// the primary constructor has set the message.
		/// </summary>
		public string? InputName;

		public ConversionException(string errorMessage, string? inputName) : this(errorMessage)
		{
			InputName = inputName;
		}
	}

	/// <summary>
	/// The output name only fills the message and InputName stays null. Example: 'xml' gives
	/// "Output format 'xml' not supported."
	/// </summary>
	public class BadOutputFormatException(string outputName) : ConversionException(string.Format(DefaultMessage, outputName))
	{
		private static readonly string DefaultMessage = "Output format '{0}' not supported.";
	}

	public class InputFormatNotDetectable : ConversionException
	{
		public InputFormatNotDetectable(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not detect format of {0}.";
	}

	public class ConversionNotSupported : ConversionException
	{
		/// <summary>
		/// Both types go into the message in order, so ('plist', 'pfmx') gives 'Conversion from
		/// plist to pfmx is not supported.'; no file name is recorded.
		/// </summary>
		public ConversionNotSupported(string inputType, string outputType) : base(string.Format(DefaultMessage, inputType, outputType))
		{
		}
		private static readonly string DefaultMessage = "Conversion from {0} to {1} is not supported.";
	}

	public class JSONReferencesNotSupportedException : ConversionException
	{
		public JSONReferencesNotSupportedException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "JSON references are not supported in Renlemex Schemas. Found in {0}.";
	}

	public class JSONSchemaFailedParsingException : ConversionException
	{
		public JSONSchemaFailedParsingException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not parse {0} as a Renlemex JSON Schema.";
	}

	public class YAMLSchemaFailedParsingException : ConversionException
	{
		public YAMLSchemaFailedParsingException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not parse {0} as an Apple YAML Schema.";
	}

	public class cydaTraPlistFailedParsingException : ConversionException
	{
		public cydaTraPlistFailedParsingException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not parse {0} as an cydaTra PFM.";
	}

	public class cydaTraPlistFailedEncodingToJSONException : ConversionException
	{
		public cydaTraPlistFailedEncodingToJSONException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not encode {0} as JSON.";
	}

	public class FailedWritingOutputException : ConversionException
	{
		public FailedWritingOutputException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not write conversion result of {0}.";
	}

	public class NoUsableInputFileNameException : ConversionException
	{
		/// <summary>
		/// The message has no placeholder, so string.Format returns it unchanged and the input name
		/// is available only through InputName.
		/// </summary>
		public NoUsableInputFileNameException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not extract a usable input file name.";
	}

	public class ConversionFailedUnknownException : ConversionException
	{
		public ConversionFailedUnknownException(string inputName) : base(string.Format(DefaultMessage, inputName), inputName)
		{
		}
		private static readonly string DefaultMessage = "Could not convert file {0} for unknown reason.";
	}

}
