/*
 * Round-trips manifests through PFMSerialization and checks the Manifest model it builds.
 * ManifestBody holds keys from the base format, PFMX, cydaTra, ProfileCreator and no known
 * dialect. One document can therefore be read, written under each PFMExtensions combination and
 * read again, with AssertModel checking the shared structure every time and per-key checks showing
 * what each dialect keeps. Other tests cover JSON output, legacy ProfileCreator keys, groups built
 * from segments, values a plist or JSON cannot hold, version bounds and two plist helpers. Plist
 * and TempDirectory are also used by the other test classes.
 */
using System.Text.Json;
using Claunia.PropertyList;
using NORSANEX.Manifests;
using NORSANEX.Manifests.Serialization;
using Xunit;

namespace Tests;

public class PFMSerializationTests
{
    /// <summary>
    /// The body must be a run of key and value elements; it becomes the contents of the root
    /// dictionary.
    /// </summary>
    internal static string Plist(string body) =>
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\">\n<dict>\n" + body + "\n</dict>\n</plist>\n";

    internal static string TempDirectory()
    {
        // Each call makes a new directory; the "N" format writes the Guid as 32 hex digits without
        // hyphens.
        string path = Path.Combine(Path.GetTempPath(), "norsanex-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Root keys by dialect: pfmx_comment is PFMX, the pfm_cydatra_ keys are cydaTra, pfm_app_url
    /// is ProfileCreator, and pfm_unknown_root_key is none. The second exclusion condition names
    /// only platforms.
    /// </summary>
    private const string ManifestBody = """
        <key>pfm_domain</key><string>com.example.settings</string>
        <key>pfm_title</key><string>Example</string>
        <key>pfm_version</key><integer>2</integer>
        <key>pfmx_comment</key><string>A comment</string>
        <key>pfm_cydatra_category</key><string>system</string>
        <key>pfm_cydatra_sort_priority</key><integer>5</integer>
        <key>pfm_app_url</key><string>https://example.com/app</string>
        <key>pfm_unknown_root_key</key><string>kept</string>
        <key>pfmx_supported_oses</key><dict>
            <key>macOS</key><dict><key>pfmx_introduced</key><string>13.0</string><key>pfmx_device_channel</key><true/></dict>
        </dict>
        <key>pfm_subkeys</key><array>
            <dict>
                <key>pfm_name</key><string>Mode</string><key>pfm_type</key><string>string</string>
                <key>pfm_range_list</key><array><string>fast</string><string>safe</string></array>
                <key>pfm_cydatra_pretty_range_list</key><dict><key>fast</key><string>Fast</string><key>safe</key><string>Safe</string></dict>
            </dict>
            <dict>
                <key>pfm_name</key><string>Retries</string><key>pfm_type</key><string>integer</string>
                <key>pfm_conditionals</key><array><dict><key>pfm_require</key><string>push</string><key>pfm_target_conditions</key><array>
                    <dict><key>pfm_target</key><string>Mode</string><key>pfm_present</key><true/></dict></array></dict></array>
                <key>pfm_exclude</key><array><dict><key>pfm_target_conditions</key><array>
                    <dict><key>pfm_target</key><string>Mode</string><key>pfm_range_list</key><array><string>fast</string></array></dict>
                    <dict><key>pfm_platforms</key><array><string>iOS</string></array></dict></array></dict></array>
            </dict>
            <dict>
                <key>pfm_name</key><string>Servers</string><key>pfm_type</key><string>array</string>
                <key>pfm_repetition_min</key><integer>1</integer><key>pfm_repetition_max</key><integer>3</integer>
                <key>pfm_subkeys</key><array><dict>
                    <key>pfm_type</key><string>dictionary</string>
                    <key>pfm_subkeys</key><array>
                        <dict><key>pfm_name</key><string>Host</string><key>pfm_type</key><string>string</string></dict>
                        <dict><key>pfm_name</key><string>Port</string><key>pfm_type</key><string>integer</string></dict>
                    </array>
                </dict></array>
            </dict>
        </array>
        """;

    private static Manifest Read(string body)
    {
        // Every read uses its own directory, so tests never share the fixed file name.
        string path = Path.Combine(TempDirectory(), "manifest.plist");
        File.WriteAllText(path, Plist(body));
        return PFMSerialization.DeserializeFromXMLPlistFile(path);
    }

    private static void AssertModel(Manifest manifest)
    {
        Assert.Equal("com.example.settings", manifest.Domain);
        // Subkeys keep the order in which they appear in the file.
        Assert.Equal(["Mode", "Retries", "Servers"], manifest.Subkeys!.Select(subkey => subkey.Name));
        Assert.Equal(["fast", "safe"], manifest.Subkeys[0].RangeList!.Value.Cast<string>());

        var conditionals = manifest.Subkeys[1].Conditionals!;
        // pfm_conditionals is read as a Requirement and pfm_exclude as an Exclusion, in that order
        // in the list.
        Assert.Equal([Conditional.Kinds.Requirement, Conditional.Kinds.Exclusion], conditionals.Select(conditional => conditional.Kind));
        Assert.Equal(Conditional.RequireStatuses.Push, conditionals[0].RequireStatus);
        Assert.True(conditionals[0].TargetConditions.Single().Present);
        // Single passes only because the platforms-only condition is not among the parsed
        // TargetConditions.
        Assert.Equal(["fast"], conditionals[1].TargetConditions.Single().RangeList!.Value.Cast<string>());

        KeySchema servers = manifest.Subkeys[2];
        // Repetition bounds are read as long values.
        Assert.Equal((1L, 3L), (servers.RepetitionMin, servers.RepetitionMax));
        // Servers has a single unnamed item schema of dictionary type, whose own subkeys are Host
        // and Port.
        Assert.Equal(KeySchema.DataTypes.Dictionary, servers.Subkeys!.Single().DataType);
        Assert.Equal(["Host", "Port"], servers.Subkeys.Single().Subkeys!.Select(subkey => subkey.Name));
    }

    /// <summary>
    /// Runs with no extension, each extension alone, and all four together; AssertModel must pass
    /// after every write and re-read.
    /// </summary>
    [Theory]
    [InlineData(PFMExtensions.None)]
    [InlineData(PFMExtensions.Unknown)]
    [InlineData(PFMExtensions.cydaTra)]
    [InlineData(PFMExtensions.PFMX)]
    [InlineData(PFMExtensions.ProfileCreator)]
    [InlineData(PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)]
    public void ManifestReadsAndWritesBackInEachDialect(PFMExtensions extensions)
    {
        Manifest manifest = Read(ManifestBody);
        AssertModel(manifest);
        // Supported OSes come from pfmx_supported_oses, where macOS is introduced in 13.0.
        Assert.True(manifest.SupportedOSes!.Supports(SupportedOSes.Models.macOS));

        string path = Path.Combine(TempDirectory(), "written.plist");
        // The written file is checked twice: parsed raw to see which keys exist, and read back
        // into the model.
        PFMSerialization.SerializeToXMLPlistFile(manifest, path, extensions);
        var written = (NSDictionary)PropertyListParser.Parse(path);
        Manifest readBack = PFMSerialization.DeserializeFromXMLPlistFile(path);
        AssertModel(readBack);

        Assert.Equal(extensions.HasFlag(PFMExtensions.PFMX), written.ContainsKey("pfmx_comment"));
        Assert.Equal(extensions.HasFlag(PFMExtensions.cydaTra), written.ContainsKey("pfm_cydatra_category"));
        // SortPriority is 5 after re-reading only when the cydaTra keys were written.
        Assert.Equal(extensions.HasFlag(PFMExtensions.cydaTra), readBack.SortPriority == 5);
        Assert.Equal(extensions.HasFlag(PFMExtensions.ProfileCreator), written.ContainsKey("pfm_app_url"));
        Assert.Equal(extensions.HasFlag(PFMExtensions.Unknown), written.ContainsKey("pfm_unknown_root_key"));
        // Supported OSes reach every dialect but the base one, in its own keys.
        Assert.Equal(extensions.HasFlag(PFMExtensions.PFMX) || extensions.HasFlag(PFMExtensions.cydaTra), written.ContainsKey("pfmx_supported_oses"));
        // macOS support is written as ProfileCreator's pfm_macos_min only when that dialect is on.
        Assert.Equal(extensions.HasFlag(PFMExtensions.ProfileCreator), written.ContainsKey("pfm_macos_min"));
        // The ProfileCreator target condition stays as it was read, only where that dialect is written.
        var exclusion = readBack.Subkeys![1].Conditionals!.Single(conditional => conditional.Kind == Conditional.Kinds.Exclusion);
        // The count is 0 when the array is null, as when the ProfileCreator dialect is off.
        Assert.Equal(extensions.HasFlag(PFMExtensions.ProfileCreator) ? 1 : 0, exclusion.UnparseableTargetConditions?.Length ?? 0);
    }

    [Fact]
    public void ManifestWritesJSON()
    {
        string path = Path.Combine(TempDirectory(), "written.json");
        PFMSerialization.SerializeToJSONFile(Read(ManifestBody), path);

        using var json = JsonDocument.Parse(File.ReadAllBytes(path).AsMemory(3));
        JsonElement root = json.RootElement;
        Assert.Equal("com.example.settings", root.GetProperty("pfm_domain").GetString());
        // The integer version 2 is read through GetDouble, which accepts any JSON number.
        Assert.Equal(2, root.GetProperty("pfm_version").GetDouble());
        JsonElement servers = root.GetProperty("pfm_subkeys")[2];
        Assert.Equal(3, servers.GetProperty("pfm_repetition_max").GetInt64());
        // The path goes from Servers to its single item schema, then to that item's second subkey,
        // Port.
        Assert.Equal("Port", servers.GetProperty("pfm_subkeys")[0].GetProperty("pfm_subkeys")[1].GetProperty("pfm_name").GetString());
        // Keys are written in ordinal order.
        var names = root.EnumerateObject().Select(property => property.Name).ToList();
        Assert.Equal(names.OrderBy(name => name, StringComparer.Ordinal), names);
    }

    [Fact]
    public void LegacyProfileCreatorKeysAreReadIntoTheModel()
    {
        // Uses only legacy ProfileCreator keys, which the reader maps onto model properties.
        Manifest manifest = Read("""
            <key>pfm_domain</key><string>com.example.legacy</string>
            <key>pfm_platforms</key><array><string>macOS</string></array>
            <key>pfm_macos_min</key><string>12.0</string>
            <key>pfm_targets</key><array><string>user</string></array>
            <key>pfm_subkeys</key><array>
                <dict>
                    <key>pfm_name</key><string>Level</string><key>pfm_type</key><string>integer</string>
                    <key>pfm_required</key><true/>
                    <key>pfm_range_list</key><array><integer>1</integer><integer>2</integer></array>
                    <key>pfm_range_list_titles</key><array><string>Low</string><string>High</string></array>
                    <key>pfm_range_list_allow_custom_value</key><true/>
                </dict>
                <dict>
                    <key>pfm_name</key><string>Blob</string><key>pfm_type</key><string>data</string>
                    <key>pfm_type_input</key><string>string</string><key>pfm_value_processor</key><string>hex2data</string>
                </dict>
                <dict>
                    <key>pfm_name</key><string>Flag</string><key>pfm_type</key><string>integer</string>
                    <key>pfm_type_input</key><string>boolean</string><key>pfm_value_processor</key><string>other</string>
                </dict>
            </array>
            """);

        SupportedOS macOS = manifest.SupportedOSes![SupportedOSes.Models.macOS]!;
        // pfm_macos_min becomes Introduced for macOS, listed in pfm_platforms, and the target
        // "user" sets UserChannel.
        Assert.Equal("12.0", macOS.Introduced);
        Assert.True(macOS.UserChannel);
        KeySchema level = manifest.Subkeys![0];
        // pfm_required set to true maps to RequirementType.Always.
        Assert.Equal(KeySchema.RequirementType.Always, level.Requirement);
        // Allowing custom values turns the range list into suggestions: RangeList stays null and
        // the values land in Suggestions as longs.
        Assert.Null(level.RangeList);
        Assert.Equal([1L, 2L], level.Suggestions!.Value.Cast<long>());
        // Titles pair with values by position and are keyed by the value's string form, so 2 maps
        // to "High".
        Assert.Equal("High", level.PrettyRangeList!["2"]);
        // Type input "string" with processor hex2data becomes control type string and adapter
        // data-to-hex-string; both keys are used up, so none stay unprocessed.
        Assert.Equal(("string", "data-to-hex-string"), (manifest.Subkeys[1].ControlType, manifest.Subkeys[1].TypeAdapter));
        Assert.Null(manifest.Subkeys[1].UnprocessedManifestKeys);
        // A type input with a value processor it does not know is kept as it was read.
        KeySchema flag = manifest.Subkeys[2];
        Assert.Null(flag.ControlType);
        // The unknown processor "other" leaves ControlType null and keeps both keys as raw
        // entries.
        Assert.Equal(["pfm_type_input", "pfm_value_processor"], flag.UnprocessedManifestKeys!.Keys.Order());
    }

    [Fact]
    public void CydaTraGroupsAndProfileCreatorSegmentsBecomeGroups()
    {
        // Tabs holds the segments, and its range list titles fix the group order as Two then One,
        // whatever order the dictionary keys have.
        const string subkeys = """
            <key>pfm_subkeys</key><array>
                <dict><key>pfm_name</key><string>A</string></dict>
                <dict><key>pfm_name</key><string>B</string></dict>
                <dict><key>pfm_name</key><string>Tabs</string><key>pfm_segments</key><dict>
                    <key>One</key><array><string>A</string></array><key>Two</key><array><string>B</string></array></dict>
                    <key>pfm_range_list_titles</key><array><string>Two</string><string>One</string></array></dict>
            </array>
            """;
        Manifest segmented = Read(subkeys);
        Assert.Equal(["Two", "One"], segmented.Groups!.Value.Select(group => group.Title));
        // The Tabs subkey is removed once its segments become groups.
        Assert.Equal(["A", "B"], segmented.Subkeys!.Select(subkey => subkey.Name));

        Manifest grouped = Read(subkeys + """
            <key>pfm_cydatra_groups</key><dict><key>First</key><array><string>B</string><string>A</string></array></dict>
            """);
        // When pfm_cydatra_groups is present, its single group is used in place of the segments,
        // with keys in listed order, B then A.
        Assert.Equal(["B", "A"], grouped.Groups!.Value.Single().KeySchemas.Select(subkey => subkey.Name));
    }

    [Fact]
    public void PlistWhoseRootIsNotADictionaryIsRefused()
    {
        string path = Path.Combine(TempDirectory(), "array.plist");
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><array/></plist>");
        // Reading refuses a root array rather than a root dictionary.
        Assert.Throws<PFMDeserializationPlistNotDictionaryException>(() => PFMSerialization.DeserializeFromXMLPlistFile(path));
    }

    [Fact]
    public void ValuesAPlistCannotHoldAreRefused()
    {
        var manifest = new Manifest { Domain = "com.example" };
        // ulong.MaxValue is above long.MaxValue, and plist serialization refuses it.
        manifest.AddSubkey(new KeySchema { Name = "Big", DefaultValue = ulong.MaxValue });
        Assert.Throws<PFMSerializationEncounteredPlistIncompatibleULong>(() => PFMSerialization.SerializeToXMLPlistString(manifest));
        // A dictionary with integer keys is refused for plist output.
        manifest.Subkeys![0].DefaultValue = new Dictionary<int, string> { [1] = "one" };
        Assert.Throws<PFMSerializationEncounteredPlistIncompatibleNonStringKey>(() => PFMSerialization.SerializeToXMLPlistString(manifest));
        // A plain object is refused for JSON output; each assignment replaces the previous default
        // on the same manifest.
        manifest.Subkeys[0].DefaultValue = new object();
        Assert.Throws<PFMSerializationTypeEncounteredNotJSONCompatible>(() => PFMSerialization.SerializeToJSONString(manifest));
    }

    [Fact]
    public void ProfileCreatorVersionKeysGiveDeprecationAndRemoval()
    {
        var supportedOSes = Read("""
            <key>pfm_domain</key><string>com.example</string><key>pfm_platforms</key><array><string>iOS</string></array>
            <key>pfm_ios_min</key><string>16.0</string><key>pfm_ios_deprecated</key><string>17.0</string><key>pfm_ios_max</key><string>26.0.1</string>
            """).SupportedOSes!;

        // A maximum of 26.0.1 gives a Removed of 26.1.0.
        Assert.Equal("26.1.0", supportedOSes[SupportedOSes.Models.iOS]!.Removed);
        // Deprecation starts at 17.0 inclusive: 16.4 is not deprecated and 17.0 is.
        Assert.Equal((false, true), (supportedOSes.DeprecatedOn(SupportedOSes.Models.iOS, "16.4"), supportedOSes.DeprecatedOn(SupportedOSes.Models.iOS, "17.0")));
        // 26.0.1, the stated maximum, still counts as supported, while 26.1 compares as removed,
        // the same as 26.1.0.
        Assert.Equal((false, true), (supportedOSes.RemovedFrom(SupportedOSes.Models.iOS, "26.0.1"), supportedOSes.RemovedFrom(SupportedOSes.Models.iOS, "26.1")));
    }

    [Fact]
    public void RangeListTitlesThatDoNotPairWithTheListAreKept()
    {
        var manifest = Read("""
            <key>pfm_domain</key><string>com.example</string><key>pfm_subkeys</key><array><dict>
            <key>pfm_name</key><string>Mode</string><key>pfm_type</key><string>string</string>
            <key>pfm_range_list</key><array><string>a</string><string>b</string></array>
            <key>pfm_range_list_titles</key><array><string>Only</string></array></dict></array>
            """);

        // One title cannot pair with two values, yet the title is still written back.
        Assert.Contains("<string>Only</string>", PFMSerialization.SerializeToXMLPlistString(manifest));
    }

    [Fact]
    public void NestedNullsAreDroppedAndURIsWrittenInEitherFormat()
    {
        var manifest = new Manifest { Domain = "com.example" };
        // Port is null inside a nested dictionary default.
        manifest.AddSubkey(new KeySchema { Name = "Server", DefaultValue = new Dictionary<string, object?> { ["Host"] = "h", ["Port"] = null } });
        manifest.AddSubkey(new KeySchema { Name = "Link", DefaultValue = new Uri("https://example.com/a") });

        string plist = PFMSerialization.SerializeToXMLPlistString(manifest);
        Assert.Contains("<key>Host</key>", plist);
        // The null Port entry is dropped from the plist while Host is written.
        Assert.DoesNotContain("Port", plist);
        // The Uri default is written to JSON as a quoted string.
        Assert.Contains("\"https://example.com/a\"", PFMSerialization.SerializeToJSONString(manifest));
    }

    [Fact]
    public void PlistHelpersReplaceEntriesAndFindNoMissingSubkey()
    {
        var dictionary = new NSDictionary { { "a", 1 }, { "b", 2 } };
        // Adding entries overwrites an existing key: b changes from 2 to 3.
        dictionary.AddEntriesFromDictionary(new NSDictionary { { "b", 3 } });
        Assert.Equal(3, ((NSNumber)dictionary["b"]).ToInt());

        var subkeys = new NSArray(new NSDictionary { { "pfm_name", "A" } });
        // GetSubkey finds an entry by pfm_name and gives null when no entry has that name.
        Assert.NotNull(subkeys.GetSubkey("A"));
        Assert.Null(subkeys.GetSubkey("B"));
    }
}
