/*
 * Exercises operations mode, where the only argument is a working directory holding
 * manifest-operations.plist. That plist names an output directory, search directories for icons
 * and support files, a domain sort order, and entries that list original manifests with a
 * category. The program merges each entry's originals by domain into one standardized manifest
 * under the output directory. WorkingDirectory and WriteManifest build this layout in a fresh
 * temporary directory. The error tests check exit code 1 and the exact message for each way the
 * layout can be wrong.
 */
using Claunia.PropertyList;
using NORSANEX.Manifests.CLI;
using Xunit;

namespace Tests;

[Collection("Console")]
public class OperationsTests
{
    /// <summary>
    /// The argument is the body of the root dictionary, so an empty string yields an empty
    /// dictionary.
    /// </summary>
    private static string WorkingDirectory(string operations)
    {
        string directory = PFMSerializationTests.TempDirectory();
        File.WriteAllText(Path.Combine(directory, "manifest-operations.plist"), PFMSerializationTests.Plist(operations));
        return directory;
    }

    private static void WriteManifest(string directory, string name, string domain, string subkey)
    {
        Directory.CreateDirectory(Path.Combine(directory, "originals"));
        // Each original has a single subkey so the order after merging can be checked.
        File.WriteAllText(Path.Combine(directory, "originals", name), PFMSerializationTests.Plist($"""
            <key>pfm_domain</key><string>{domain}</string>
            <key>pfm_subkeys</key><array><dict><key>pfm_name</key><string>{subkey}</string><key>pfm_type</key><string>string</string></dict></array>
            """));
    }

    [Fact]
    public void StandardizesEachEntryIntoTheOutputDirectory()
    {
        string directory = WorkingDirectory("""
            <key>OutputDirectory</key><string>out</string>
            <key>IconSearchDirectories</key><array><string>icons</string></array>
            <key>ManifestSupportSearchDirectories</key><array><string>support</string></array>
            <key>SortOrder</key><array><string>com.example.b</string><string>com.example.a</string></array>
            <key>ManifestsToProcess</key><array>
                <dict><key>OriginalManifests</key><array><string>originals/a1.plist</string><string>originals/a2.plist</string></array>
                      <key>Category</key><string>application</string></dict>
                <dict><key>OriginalManifests</key><array><string>originals/b.plist</string></array>
                      <key>Category</key><string>system</string></dict>
            </array>
            """);
        // a1 and a2 share the domain com.example.a and must come out as one manifest.
        WriteManifest(directory, "a1.plist", "com.example.a", "First");
        WriteManifest(directory, "a2.plist", "com.example.a", "Second");
        WriteManifest(directory, "b.plist", "com.example.b", "Only");
        Directory.CreateDirectory(Path.Combine(directory, "icons"));
        // Icons are looked up as the domain name plus .png; only com.example.b has one.
        File.WriteAllBytes(Path.Combine(directory, "icons", "com.example.b.png"), [1, 2, 3]);
        Directory.CreateDirectory(Path.Combine(directory, "support"));
        // The support file is named after the domain, a space and "manifest-support.plist"; its
        // subkeys are matched by pfm_name and their fields laid onto the manifest's subkeys.
        File.WriteAllText(Path.Combine(directory, "support", "com.example.b manifest-support.plist"), PFMSerializationTests.Plist(
            "<key>pfm_subkeys</key><array><dict><key>pfm_name</key><string>Only</string><key>pfm_title</key><string>From support</string></dict></array>"));

        // A single path argument with no options selects operations mode.
        Assert.Equal((0, ""), ManifestConverterTests.Run(directory));

        var a = (NSDictionary)PropertyListParser.Parse(Path.Combine(directory, "out", "com.example.a.plist"));
        // Subkeys of merged originals follow the order in which the originals are listed.
        Assert.Equal(["First", "Second"], ((NSArray)a["pfm_subkeys"]).Select(subkey => ((NSDictionary)subkey)["pfm_name"].ToString()));
        Assert.Equal("application", a["pfm_cydatra_category"].ToString());
        // com.example.a is second in SortOrder and gets 10, while com.example.b, listed first,
        // gets 0.
        Assert.Equal(10, ((NSNumber)a["pfm_cydatra_sort_priority"]).ToLong());
        // With no icon file, the key is left out rather than written empty.
        Assert.False(a.ContainsKey("pfm_cydatra_icon"));
        var b = (NSDictionary)PropertyListParser.Parse(Path.Combine(directory, "out", "com.example.b.plist"));
        Assert.Equal("system", b["pfm_cydatra_category"].ToString());
        Assert.Equal(0, ((NSNumber)b["pfm_cydatra_sort_priority"]).ToLong());
        // The icon file's bytes are embedded as they are.
        Assert.Equal([1, 2, 3], ((NSData)b["pfm_cydatra_icon"]).Bytes);
        Assert.Equal("From support", ((NSDictionary)((NSArray)b["pfm_subkeys"])[0])["pfm_title"].ToString());
    }

    [Theory]
    [InlineData(null, "Could not find manifest-operations.plist.")]
    [InlineData("", "Could not find 'output-directory' in the manifest operations Plist.")]
    [InlineData("<key>OutputDirectory</key><string>../elsewhere</string>", "Output directory must be a subdirectory of the working directory.")]
    [InlineData("<key>OutputDirectory</key><string>out</string>", "Nothing to do.")]
    [InlineData("<key>OutputDirectory</key><string>out</string><key>ManifestsToProcess</key><array><string>x</string></array>", "Nothing to do.")]
    [InlineData("<key>OutputDirectory</key><string>out</string><key>ManifestsToProcess</key><array><dict><key>OriginalManifests</key><array><string>originals/missing.plist</string></array></dict></array>",
        "Could not find manifest originals/missing.plist.")]
    public void OperationsPlistErrors(string? operations, string message)
    {
        // A null case writes no operations file at all. A list entry that is not a dictionary is
        // ignored, so a list of strings also gives "Nothing to do.". A missing original is
        // reported by its path as written in the plist.
        string directory = operations == null ? PFMSerializationTests.TempDirectory() : WorkingDirectory(operations);
        Assert.Equal((1, message), ManifestConverterTests.Run(directory));
    }

    [Fact]
    public void WorkingDirectoryErrors()
    {
        string directory = PFMSerializationTests.TempDirectory();
        File.WriteAllText(Path.Combine(directory, "manifest-operations.plist"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><array/></plist>");
        // A root that is not a dictionary gives this message without the final period, and the
        // comparison is exact.
        Assert.Equal((1, "Could not find manifest-operations.plist"), ManifestConverterTests.Run(directory));
        Assert.Equal((1, "Specified working directory path does not exist."), ManifestConverterTests.Run(Path.Combine(directory, "missing")));
        // Two paths with no options are refused.
        Assert.Equal((1, "Only one argument, a path to a working directory, is supported."), ManifestConverterTests.Run(directory, directory));
    }
}
