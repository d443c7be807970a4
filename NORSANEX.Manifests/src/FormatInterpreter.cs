/*
 * Lists the input and output formats, each tagged with a display name and a command-line name
 * through attributes. It also maps each output format to the PFM dialect flags it writes.
 */
namespace NORSANEX.Manifests
{
	public enum InputFormat
	{
		[FormatDisplayName("Apple Device Management Schema")]
		[FormatCommandLineName("apple")]
		AppleYAML,

		[FormatDisplayName("Renlemex JSON Schema")]
		[FormatCommandLineName("renlemex")]
		RenlemexJSON,

		[FormatDisplayName("Manifest Bundle")]
		[FormatCommandLineName("bundle")]
		ManifestBundle,

		[FormatDisplayName("Preferences Plist")]
		[FormatCommandLineName("plist")]
		Plist,

		[FormatDisplayName("Preference Manifest File (PFM)")]
		[FormatCommandLineName("pfm")]
		PFM
	};

	/// <summary>
	/// AllPFM names no single dialect but the union of all of them, as the mapping below shows.
	/// </summary>
	public enum OutputFormat
	{
		[FormatDisplayName("cydaTra PFM")]
		[FormatCommandLineName("cydatra")]
		cydaTraPlist,

		[FormatDisplayName("cydaTra PFM (JSON)")]
		[FormatCommandLineName("cydatra-json")]
		cydaTraJSON,

		[FormatDisplayName("PFMX")]
		[FormatCommandLineName("pfmx")]
		PFMX,

		[FormatDisplayName("All PFM Extensions")]
		[FormatCommandLineName("all-pfm")]
		AllPFM,

		[FormatDisplayName("Base PFM (Apple)")]
		[FormatCommandLineName("pfm")]
		BasePFM,

		[FormatDisplayName("ProfileCreator PFM")]
		[FormatCommandLineName("profilecreator")]
		ProfileCreator
	}

	/// <summary>
	/// BasePFM maps to None, the zero value with no bits set. AllPFM has no arm of its own and
	/// falls to the default, which ORs Unknown with every named dialect (1|2|4|8 = 15).
	/// </summary>
	internal static class OutputFormatExtensions
	{
		/// <summary>
		/// The PFM dialects that each output format writes.
		/// </summary>
		internal static Serialization.PFMExtensions PFMExtensions(this OutputFormat outputFormat) => outputFormat switch
		{
			OutputFormat.cydaTraPlist or OutputFormat.cydaTraJSON => Serialization.PFMExtensions.cydaTra,
			OutputFormat.PFMX => Serialization.PFMExtensions.PFMX,
			OutputFormat.BasePFM => Serialization.PFMExtensions.None,
			OutputFormat.ProfileCreator => Serialization.PFMExtensions.ProfileCreator,
			_ => Serialization.PFMExtensions.Unknown | Serialization.PFMExtensions.cydaTra | Serialization.PFMExtensions.PFMX | Serialization.PFMExtensions.ProfileCreator,
		};
	}
}
