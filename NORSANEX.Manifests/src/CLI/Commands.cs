/*
 * Parses the command line and either converts each input manifest to a chosen output format or,
 * given one bare directory, runs the standardization operations listed in it. Run picks the mode.
 * Convert pairs inputs with outputs and, for each input, takes or detects the format. LoadManifest
 * then builds a Manifest model, which WriteManifest serializes. Main turns a CLIException into its
 * message on standard error and its exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Claunia.PropertyList;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.RenlemexJSON;
using NORSANEX.Manifests.Serialization;

namespace NORSANEX.Manifests.CLI
{
	/// <summary>
	/// The start of ManifestConverter: converts manifests from one format to another.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Built when the class is first used. Each format line pads the command-line name to 16
		/// characters, then gives the display name.
		/// </summary>
		internal static readonly string Usage =
			"Usage:\n" +
			"  ManifestConverter -f <output-format> [-i <input-format>] [-o <output-path>]... <input-path>...\n" +
			"  ManifestConverter <working-directory>\n" +
			"\n" +
			"Output paths, when given, pair with the input paths by position; otherwise each output is written to the\n" +
			"current directory, named after its input. Without -i, the input format is detected from the input.\n" +
			"Given only a working directory, the operations of its manifest-operations.plist are run.\n" +
			"\n" +
			"Input formats:\n" + FormatList<InputFormat>() +
			"Output formats:\n" + FormatList<OutputFormat>();

		/// <summary>
		/// Returns 0 on success. Usage errors use exit code 2. Exceptions that are not
		/// CLIExceptions are not caught here.
		/// </summary>
		public static int Main(string[] args)
		{
			try
			{
				Run(args);
				return 0;
			}
			catch (CLIException exception)
			{
				Console.Error.WriteLine(exception.ErrorMessage);
				return exception.ExitCode;
			}
		}

		public static string AddTrailingDirectorySeparatorIfMissing(string path) => Utilities.FastenDirectoryPath(path);

		private static void Run(string[] args)
		{
			List<string> inputPaths = new();
			List<string> outputPaths = new();
			string? inputFormatName = null;
			string? outputFormatName = null;

			// An option that takes a value consumes the next argument. An option with nothing
			// after it, or any other argument starting with '-', gives the usage error, so a lone
			// '-f' exits with 2. A repeated -f or -i keeps the last value.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "-f" when i + 1 < args.Length:
					outputFormatName = args[++i];
					break;
				case "-i" when i + 1 < args.Length:
					inputFormatName = args[++i];
					break;
				case "-o" when i + 1 < args.Length:
					outputPaths.Add(args[++i]);
					break;
				case var option when option.StartsWith("-"):
					throw new CLIException(Usage, 2);
				default:
					inputPaths.Add(args[i]);
					break;
				}
			}

			// With only bare paths, one path is a working directory and several are an error. No
			// paths at all falls through to the missing -f check, so running with no arguments
			// prints the usage.
			if (outputFormatName == null && inputFormatName == null && outputPaths.Count == 0)
			{
				switch (inputPaths.Count)
				{
				case 1:
					ProcessOperations(inputPaths[0]);
					return;
				case > 1:
					throw new MultipleArgumentsProvidedException();
				}
			}
			if (outputFormatName == null)
			{
				throw new CLIException(Usage, 2);
			}

			Convert(inputPaths, outputPaths, inputFormatName, outputFormatName);
		}

		/// <summary>
		/// Standardizes each entry of the working directory's manifest-operations.plist into its output directory, the
		/// way the repositories standardize their manifests.
		/// </summary>
		private static void ProcessOperations(string workingDirectoryPath)
		{
			if (!Directory.Exists(workingDirectoryPath))
			{
				throw new SpecifiedWorkingDirectoryDoesNotExistException();
			}
			// The base must end in a separator for new Uri(workingDirectory, path) to resolve
			// under it. Base /w/dir turns a.plist into /w/a.plist, while /w/dir/ gives
			// /w/dir/a.plist.
			var workingDirectory = new Uri(AddTrailingDirectorySeparatorIfMissing(Path.GetFullPath(workingDirectoryPath)));
			var operationSettings = new OperationSettings(workingDirectory);

			// ToList loads and merges every manifest before anything is standardized, so one
			// missing manifest stops the run first.
			var items = operationSettings.Operations.Select(operation => StandardizationItemFor(operation, workingDirectory)).ToList();
			var settings = new StandardizationSettings
			{
				HidePayloadTopLevelKeys = true,
				ScrubThirdPartyPlaceholders = true,
				SortOrder = operationSettings.SortOrder,
				IconSearchDirectories = operationSettings.IconSearchDirectories,
			};
			UpdatingManifestRepository.StandardizeManifests(items, settings, operationSettings.OutputDirectoryUri, operationSettings.ManifestSupportSearchDirectories);
		}

		/// <summary>
		/// An entry names its OriginalManifests (paths under the working directory, merged in that order), and may give
		/// its Category (system, application or user) and the MergeOptions that merge them.
		/// </summary>
		private static StandardizationItem StandardizationItemFor(Dictionary<string, object> operation, Uri workingDirectory)
		{
			var originalManifests = new Dictionary<Uri, Dictionary<string, object>>();
			// A missing or non-list OriginalManifests gives no manifests, and non-string entries
			// are skipped. Two paths resolving to the same URI keep only the later one.
			foreach (string path in (operation.Get(nameof(StandardizationItem.OriginalManifests)) as List<object>)?.OfType<string>() ?? [])
			{
				var uri = new Uri(workingDirectory, path);
				if (!File.Exists(uri.LocalPath) || Utilities.LoadManifests([uri]).FirstOrDefault() is not Dictionary<string, object> manifest)
				{
					throw new ManifestNotFoundException(path);
				}
				originalManifests[uri] = manifest;
			}

			var mergeOptions = ManifestMerger.MergeOptions.None;
			foreach (string name in (operation.Get(nameof(ManifestMerger.MergeOptions)) as List<object>)?.OfType<string>() ?? [])
			{
				// A name that is not a MergeOptions member adds nothing, so one valid name plus
				// one misspelled name gives just the valid option.
				mergeOptions |= Enum.TryParse(name, out ManifestMerger.MergeOptions option) ? option : ManifestMerger.MergeOptions.None;
			}

			// A merged manifest exists only when at least two manifests were read and some option
			// was recognised; otherwise it is null. A missing or unknown Category also gives null.
			return new StandardizationItem
			{
				OriginalManifests = originalManifests,
				ManifestToStandardize = originalManifests.Count > 1 && mergeOptions != ManifestMerger.MergeOptions.None
					? ManifestMerger.MergeManifests(originalManifests.Values.ToList(), mergeOptions) : null,
				Category = GlobalConstants.ManifestCategoryIdentifiers
					.Where(pair => pair.Value == operation.Get(nameof(StandardizationItem.Category)) as string)
					.Select(pair => (GlobalConstants.ManifestCategory?)pair.Key).FirstOrDefault(),
			};
		}

		private static void Convert(List<string> inputPaths, List<string> outputPaths, string? inputFormatName, string outputFormatName)
		{
			// These checks run before any file is read: inputs present, output count matching
			// input count, a known output format, and then a known -i format.
			if (inputPaths.Count == 0)
			{
				throw new NoInputPaths();
			}
			if (outputPaths.Count > 0 && outputPaths.Count != inputPaths.Count)
			{
				throw new InputAndOutputPathsMismatch();
			}
			if (FormatNamed<OutputFormat>(outputFormatName) is not OutputFormat outputFormat)
			{
				throw new BadOutputFormatException(outputFormatName);
			}
			InputFormat? givenInputFormat = null;
			if (inputFormatName != null)
			{
				givenInputFormat = FormatNamed<InputFormat>(inputFormatName) ?? throw new CLIException(Usage, 2);
			}

			for (int i = 0; i < inputPaths.Count; i++)
			{
				// With -o, the second output path goes with the second input. Without -o, the
				// output goes to the current directory with the suggested extension '<f>.json' for
				// cydaTraJSON, or '<f>.plist' otherwise, where f is the -f token.
				WorkRecord record = outputPaths.Count > 0
					? new WorkRecord(inputPaths[i], Path.GetDirectoryName(Path.GetFullPath(outputPaths[i]))!, Path.GetFileName(outputPaths[i]))
					: new WorkRecord(inputPaths[i], Directory.GetCurrentDirectory(), null);
				string outputPath = outputPaths.Count > 0
					? record.OutputPath
					: record.OutputPathSuggestingExtension($"{outputFormatName}.{(outputFormat == OutputFormat.cydaTraJSON ? "json" : "plist")}");
				InputFormat inputFormat = givenInputFormat ?? DetectInputFormat(record);

				try
				{
					// The loop stops at the first failing input, and outputs already written for
					// earlier inputs stay. Format detection runs before this try, so its errors
					// reach Main unchanged.
					WriteManifest(LoadManifest(record, inputFormat), outputFormat, record, outputPath);
				}
				catch (CLIException)
				{
					throw;
				}
				catch (Exception)
				{
					throw new ConversionFailedUnknownException(record.InputName);
				}
			}
		}

		/// <summary>
		/// A directory is a manifest bundle; a plist is a PFM when it holds PFM keys, and a preference plist otherwise.
		/// </summary>
		private static InputFormat DetectInputFormat(WorkRecord record)
		{
			// A directory wins regardless of its name. Extensions are checked before the plist
			// contents are parsed.
			if (Directory.Exists(record.InputPath))
			{
				return InputFormat.ManifestBundle;
			}
			if (!File.Exists(record.InputPath))
			{
				throw new InputLoadingFailedException(record.InputName);
			}
			switch (Path.GetExtension(record.InputPath).ToLowerInvariant())
			{
			case ".yaml" or ".yml":
				return InputFormat.AppleYAML;
			case ".json":
				return InputFormat.RenlemexJSON;
			}
			try
			{
				if (PropertyListParser.Parse(record.InputPath) is NSDictionary dictionary)
				{
					// A plist that does not parse, or whose root is not a dictionary, ends at
					// InputFormatNotDetectable.
					return dictionary.ContainsKey("pfm_domain") || dictionary.ContainsKey("pfm_subkeys") ? InputFormat.PFM : InputFormat.Plist;
				}
			}
			catch
			{
				// Not a plist either.
			}
			throw new InputFormatNotDetectable(record.InputName);
		}

		/// <summary>
		/// Plist, bundle and Renlemex inputs are converted to a PFM first, which the PFM reader then reads.
		/// </summary>
		private static Manifest LoadManifest(WorkRecord record, InputFormat inputFormat)
		{
			NSDictionary pfm;
			// PFM and YAML return a model directly. The other formats leave a PFM dictionary in
			// pfm for the shared deserialization step below.
			switch (inputFormat)
			{
			case InputFormat.PFM:
				try
				{
					return PFMSerialization.DeserializeFromXMLPlistFile(record.InputPath);
				}
				catch
				{
					throw new InputLoadingFailedException(record.InputName);
				}
			case InputFormat.AppleYAML:
				string yaml = record.GetInputAsString();
				Serialization.AppleYAML.Manifest yamlManifest;
				try
				{
					yamlManifest = Serialization.AppleYAML.ManifestLoader.LoadAppleYAML(yaml);
				}
				catch
				{
					throw new YAMLSchemaFailedParsingException(record.InputName);
				}
				// Only the YAML parsing is caught here. A failure in ToModel reaches Convert as
				// ConversionFailedUnknownException.
				return yamlManifest.ToModel();
			case InputFormat.Plist:
				string domain = DomainFromInputName(record);
				try
				{
					pfm = PlistToManifestConverter.Convert(domain, PropertyListParser.Parse(record.InputPath), OutputFormat.AllPFM);
				}
				catch
				{
					throw new InputLoadingFailedException(record.InputName);
				}
				break;
			case InputFormat.ManifestBundle:
				try
				{
					pfm = ManifestBundleToProfileCreatorConverter.Convert(record.InputPath);
				}
				catch
				{
					throw new InputLoadingFailedException(record.InputName);
				}
				break;
			case InputFormat.RenlemexJSON:
				pfm = RenlemexJSONToProfileCreatorPFMConverter.Convert(LoadRenlemexSchema(record), DomainFromInputName(record));
				break;
			default:
				// Any InputFormat value without a branch above is rejected, named by its display
				// name.
				throw new ConversionNotSupported(inputFormat.GetAttribute<FormatDisplayNameAttribute>()!.DisplayName, "a manifest");
			}
			try
			{
				return PFMSerialization.DeserializeFromDictionaryPlist(pfm);
			}
			catch
			{
				throw new cydaTraPlistFailedParsingException(record.InputName);
			}
		}

		/// <summary>
		/// The domain is the input's file name without its extension: com.example.app.plist gives com.example.app.
		/// </summary>
		private static string DomainFromInputName(WorkRecord record)
		{
			string domain = Path.GetFileNameWithoutExtension(record.InputPath);
			// An input named '.plist' leaves an empty name, from which no domain can be taken.
			return domain.Length > 0 ? domain : throw new NoUsableInputFileNameException(record.InputName);
		}

		private static RenlemexJSON.Manifest LoadRenlemexSchema(WorkRecord record)
		{
			try
			{
				using JsonDocument schema = JsonDocument.Parse(record.GetInputAsString());
				if (HasReference(schema.RootElement))
				{
					throw new JSONReferencesNotSupportedException(record.InputName);
				}
				return schema.Deserialize(ManifestRootSourceGenerationContext.Default.Manifest)!;
			}
			catch (JsonException)
			{
				// Both malformed JSON and JSON that does not fit the manifest shape raise
				// JsonException.
				throw new JSONSchemaFailedParsingException(record.InputName);
			}
		}

		/// <summary>
		/// Searches the whole tree, so {"a": [{"$ref": "#/b"}]} gives true. Scalars give false even
		/// when their text contains $ref.
		/// </summary>
		private static bool HasReference(JsonElement element) => element.ValueKind switch
		{
			JsonValueKind.Object => element.EnumerateObject().Any(property => property.Name == "$ref" || HasReference(property.Value)),
			JsonValueKind.Array => element.EnumerateArray().Any(HasReference),
			_ => false
		};

		/// <summary>
		/// IO and access errors are reported as write failures for either format, because that
		/// catch comes first. Other errors become an encoding error only for cydaTraJSON, and
		/// otherwise go up to Convert.
		/// </summary>
		private static void WriteManifest(Manifest manifest, OutputFormat outputFormat, WorkRecord record, string outputPath)
		{
			try
			{
				if (outputFormat == OutputFormat.cydaTraJSON)
				{
					PFMSerialization.SerializeToJSONFile(manifest, outputPath, outputFormat.PFMExtensions());
				}
				else
				{
					PFMSerialization.SerializeToXMLPlistFile(manifest, outputPath, outputFormat.PFMExtensions());
				}
			}
			catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
			{
				throw new FailedWritingOutputException(record.InputName);
			}
			catch (Exception) when (outputFormat == OutputFormat.cydaTraJSON)
			{
				throw new cydaTraPlistFailedEncodingToJSONException(record.InputName);
			}
		}

		private static TFormat? FormatNamed<TFormat>(string commandLineName) where TFormat : struct, Enum
		{
			// Matches the name exactly and case-sensitively. Gives null when no format carries
			// that name.
			return Enum.GetValues<TFormat>()
				.Where(format => format.GetAttribute<FormatCommandLineNameAttribute>()?.CommandLineName == commandLineName)
				.Select(format => (TFormat?)format)
				.FirstOrDefault();
		}

		private static string FormatList<TFormat>() where TFormat : struct, Enum
		{
			// Every format value must carry both attributes, because Usage is built from them.
			return string.Concat(Enum.GetValues<TFormat>().Select(format =>
				$"  {format.GetAttribute<FormatCommandLineNameAttribute>()!.CommandLineName,-16}{format.GetAttribute<FormatDisplayNameAttribute>()!.DisplayName}\n"));
		}
	}
}
