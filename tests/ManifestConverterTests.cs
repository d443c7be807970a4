/*
 * Drives the command-line entry point in process and checks its exit codes, the files it writes
 * and its error text. Run swaps Console.Error for a buffer around Commands.Main and then restores
 * it. WritePFM supplies a small manifest carrying one PFMX-only key, so each test can see which
 * dialect keys an output format keeps. In these tests, exit code 0 comes with empty error text, 1
 * with an exception's own ErrorMessage, and 2 with text that starts with the usage.
 */
using System.Text.Json;
using Claunia.PropertyList;
using NORSANEX.Manifests.CLI;
using Xunit;

namespace Tests;

/// <summary>
/// Console.Error and the current directory are process-wide, so these tests share the xUnit
/// "Console" collection, whose members do not run in parallel with each other.
/// </summary>
[Collection("Console")]
public class ManifestConverterTests
{
    /// <summary>
    /// Runs the program in process, giving its exit code and what it printed as an error.
    /// </summary>
    internal static (int ExitCode, string Error) Run(params string[] args)
    {
        // The writer is held so the finally block can put it back even when Main throws; otherwise
        // later tests would print into this buffer.
        TextWriter error = Console.Error;
        var captured = new StringWriter();
        Console.SetError(captured);
        try
        {
            // Tuple elements are evaluated left to right, so Main has finished before the buffer
            // is read; Trim drops the trailing newline so callers can compare against a bare
            // message.
            return (Commands.Main(args), captured.ToString().Trim());
        }
        finally
        {
            Console.SetError(error);
        }
    }

    private static string WritePFM(string directory)
    {
        string path = Path.Combine(directory, "com.example.app.plist");
        // pfmx_comment is the marker key: it should survive only in output formats that keep the
        // PFMX dialect.
        File.WriteAllText(path, PFMSerializationTests.Plist("""
            <key>pfm_domain</key><string>com.example.app</string>
            <key>pfm_title</key><string>App</string>
            <key>pfmx_comment</key><string>Written by the test</string>
            <key>pfm_subkeys</key><array><dict><key>pfm_name</key><string>Enabled</string><key>pfm_type</key><string>boolean</string></dict></array>
            """));
        return path;
    }

    [Fact]
    public void ConvertsAPFMToAPlistAndToJSON()
    {
        string directory = PFMSerializationTests.TempDirectory();
        string input = WritePFM(directory);
        string plistOutput = Path.Combine(directory, "out.plist");
        string jsonOutput = Path.Combine(directory, "out.json");

        // With no -i, the input format is detected from the file; the second call names it
        // explicitly.
        Assert.Equal((0, ""), Run("-f", "pfm", "-o", plistOutput, input));
        Assert.Equal((0, ""), Run("-i", "pfm", "-f", "cydatra-json", "-o", jsonOutput, input));

        var plist = (NSDictionary)PropertyListParser.Parse(plistOutput);
        Assert.Equal("com.example.app", plist["pfm_domain"].ToString());
        Assert.False(plist.ContainsKey("pfmx_comment"));
        // The parser is handed the file from its fourth byte on, so this expects exactly three
        // bytes ahead of the JSON text.
        using var json = JsonDocument.Parse(File.ReadAllBytes(jsonOutput).AsMemory(3));
        Assert.Equal("Enabled", json.RootElement.GetProperty("pfm_subkeys")[0].GetProperty("pfm_name").GetString());
    }

    [Fact]
    public void WithoutOutputPathsWritesToTheCurrentDirectoryNamedAfterTheFormat()
    {
        string directory = PFMSerializationTests.TempDirectory();
        string input = WritePFM(directory);
        string current = Directory.GetCurrentDirectory();
        // The fresh, empty directory means the only file found there afterwards is the one the
        // program wrote.
        Directory.SetCurrentDirectory(PFMSerializationTests.TempDirectory());
        try
        {
            Assert.Equal((0, ""), Run("-f", "pfmx", input));
            // The default output name joins the input's domain and the format name:
            // com.example.app plus pfmx gives com.example.app.pfmx.plist.
            var plist = (NSDictionary)PropertyListParser.Parse("com.example.app.pfmx.plist");
            Assert.Equal("Written by the test", plist["pfmx_comment"].ToString());
        }
        finally
        {
            Directory.SetCurrentDirectory(current);
        }
    }

    [Fact]
    public void KeepsAListedPlatformThatHasNoVersion()
    {
        string directory = PFMSerializationTests.TempDirectory();
        string input = Path.Combine(directory, "com.example.app.plist"), output = Path.Combine(directory, "out.plist");
        // Both platforms are listed, but only macOS has a minimum version; iOS must not be dropped
        // for lacking one.
        File.WriteAllText(input, PFMSerializationTests.Plist("""
            <key>pfm_domain</key><string>com.example.app</string>
            <key>pfm_platforms</key><array><string>macOS</string><string>iOS</string></array>
            <key>pfm_macos_min</key><string>12.0</string>
            """));

        Assert.Equal((0, ""), Run("-f", "all-pfm", "-o", output, input));

        var plist = (NSDictionary)PropertyListParser.Parse(output);
        // Order sorts the keys so the assertion does not depend on the order in which entries are
        // written.
        Assert.Equal(["iOS", "macOS"], ((NSDictionary)plist["pfmx_supported_oses"]).Keys.Order());
        Assert.Equal(["iOS", "macOS"], ((NSArray)plist["pfm_platforms"]).Select(platform => platform.ToString()).Order());
    }

    [Fact]
    public void ErrorsPrintTheirMessageAndExitWithTheirCode()
    {
        string directory = PFMSerializationTests.TempDirectory();
        string input = WritePFM(directory);
        string unknown = Path.Combine(directory, "notes.txt");
        File.WriteAllText(unknown, "not a manifest");

        // No input path at all.
        Assert.Equal((1, new NoInputPaths().ErrorMessage), Run("-f", "pfm"));
        // Two -o values for a single input cannot be paired.
        Assert.Equal((1, new InputAndOutputPathsMismatch().ErrorMessage), Run("-f", "pfm", "-o", "a", "-o", "b", input));
        Assert.Equal((1, new BadOutputFormatException("yaml").ErrorMessage), Run("-f", "yaml", input));
        // A .txt name gives no format to detect; the message carries the file name rather than the
        // full path.
        Assert.Equal((1, new InputFormatNotDetectable("notes.txt").ErrorMessage), Run("-f", "pfm", unknown));
        Assert.Equal((1, new InputLoadingFailedException("missing.plist").ErrorMessage), Run("-f", "pfm", Path.Combine(directory, "missing.plist")));
        // Naming the format with -i skips detection, so the same file now fails while loading
        // instead.
        Assert.Equal((1, new InputLoadingFailedException("notes.txt").ErrorMessage), Run("-i", "pfm", "-f", "pfm", unknown));
        // The output path is an existing directory, so the write fails; the message names the
        // input's file name.
        Assert.Equal((1, new FailedWritingOutputException("com.example.app.plist").ErrorMessage),
            Run("-f", "pfm", "-o", directory, input));
    }

    [Theory]
    [InlineData]
    [InlineData("-f")]
    [InlineData("-f", "pfm", "-x", "input.plist")]
    [InlineData("-i", "nonsense", "-f", "pfm", "input.plist")]
    public void WrongArgumentsPrintTheUsage(params string[] args)
    {
        (int exitCode, string error) = Run(args);
        // Exit code 2 marks arguments that cannot be parsed, unlike the 1 given for failures
        // during conversion.
        Assert.Equal(2, exitCode);
        Assert.StartsWith("Usage:", error);
    }
}
