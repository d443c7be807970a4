/*
 * Pairs one input file with the place its conversion result goes. The output name defaults to the
 * input file name, and the output path is recomputed on each read.
 */
using System.IO;

namespace NORSANEX.Manifests.CLI
{
	internal struct WorkRecord
	{
		public readonly string InputPath;
		public readonly string OutputDirectoryPath;
		private readonly string? outputName;

		public string OutputPath
		{
			get
			{
				string fileName = outputName ?? Path.GetFileName(InputPath);
				return Path.Combine(OutputDirectoryPath, fileName);
			}
		}

		public string InputName => Path.GetFileName(InputPath);

		/// <summary>
		/// Example: input /a/x.yaml, directory /o and no outputName give /o/x.yaml, and the
		/// extension 'json' gives /o/x.json.
		/// </summary>
		public string OutputPathSuggestingExtension(string extension)
		{
			return Path.ChangeExtension(OutputPath, extension);
		}

		public WorkRecord(string inputPath, string outputDirectoryPath, string? outputName)
		{
			InputPath = inputPath;
			OutputDirectoryPath = outputDirectoryPath;
			this.outputName = outputName;
		}

		public string GetInputAsString()
		{
			// Any read failure becomes InputLoadingFailedException carrying only the file name;
			// the original exception is discarded.
			try
			{
				return File.ReadAllText(InputPath);
			}
			catch
			{
				throw new InputLoadingFailedException(InputName);
			}
		}
	}
}
