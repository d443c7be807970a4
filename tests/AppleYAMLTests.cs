/*
 * Tests the import of Apple YAML schemas. Most tests load YAML with ManifestLoader.LoadAppleYAML
 * and turn it into the manifest model with ToModel through Model. Some go through the command-line
 * program with Run and read the written plist back with PFMSerialization. Key then picks out one
 * subkey by name, so each test can check types, defaults, ranges, string formats, recursion into
 * subkeys, inherited supported OSes, value equality and error messages.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using NORSANEX.Manifests;
using NORSANEX.Manifests.CLI;
using NORSANEX.Manifests.Serialization;
using ManifestLoader = NORSANEX.Manifests.Serialization.AppleYAML.ManifestLoader;
using OS = NORSANEX.Manifests.SupportedOSes.Models;

namespace Tests;

/// <summary>
/// xUnit never runs test classes of the same collection in parallel, so these tests run one after
/// another with any other class marked "Console".
/// </summary>
[Collection("Console")]
public class AppleYAMLTests
{
    /// <summary>
    /// A single schema that exercises the mapped attributes: a required presence, a numeric range,
    /// a rangelist, a &lt;url&gt; subtype, a dictionary with subkeys and an array of dictionaries.
    /// It also has a responsekeys entry that no assertion checks.
    /// </summary>
    const string Schema = """
        title: Example
        payload:
          payloadtype: com.example.settings
          supportedOS:
            iOS: {introduced: '16.0'}
            macOS: {introduced: '13.0', deprecated: '15.0'}
        payloadkeys:
        - {key: Enabled, type: <boolean>, presence: required, default: true}
        - {key: Count, type: <integer>, default: 3, range: {min: 1, max: 10}}
        - {key: Mode, type: <string>, rangelist: [fast, slow], default: fast}
        - key: Server
          type: <dictionary>
          subkeys:
          - {key: Host, type: <string>, subtype: <url>}
          - {key: Port, type: <integer>, default: 443}
        - key: Rules
          type: <array>
          subkeys:
          - key: Rule
            type: <dictionary>
            subkeys:
            - {key: Weight, type: <real>, default: 0.5}
        responsekeys: [{key: Unknown, type: <string>}]
        """;

    /// <summary>
    /// Returns the program's exit code and its error text, using the same runner as
    /// ManifestConverterTests.
    /// </summary>
    static (int Code, string Error) Run(params string[] args) => ManifestConverterTests.Run(args);

    /// <summary>
    /// Wraps the given payloadkeys lines (YAML list items starting with "- ") in a minimal payload;
    /// the doubled braces in the interpolated string give literal YAML braces. The default
    /// supportedOS lists iOS 16.0 and macOS 13.0, so the inheritance tests have a payload-level OS
    /// set to compare against.
    /// </summary>
    static Manifest Model(string payloadKeys, string supportedOS = "{iOS: {introduced: '16.0'}, macOS: {introduced: '13.0'}}") =>
        ManifestLoader.LoadAppleYAML($"payload: {{payloadtype: com.example, supportedOS: {supportedOS}}}\npayloadkeys:\n{payloadKeys}").ToModel();

    /// <summary>
    /// Single throws when the name is missing or appears twice, so a wrong key fails the test at
    /// lookup rather than at an assertion.
    /// </summary>
    static KeySchema Key(KeySchemaBase parent, string name) => parent.Subkeys!.Single(key => key.Name == name);

    [Fact]
    public void ConvertsSchemaThroughProgram()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        string input = Path.Combine(dir, "com.example.yaml"), output = Path.Combine(dir, "out.plist");
        File.WriteAllText(input, Schema);

        // Success is exit code 0 with nothing written to the error output; "-f pfmx" picks the
        // plist output format.
        Assert.Equal((0, ""), Run("-f", "pfmx", "-o", output, input));

        var manifest = PFMSerialization.DeserializeFromXMLPlistFile(output);
        // payloadtype becomes the manifest's Domain, and title becomes its Title.
        Assert.Equal(("com.example.settings", "Example"), (manifest.Domain, manifest.Title));
        Assert.Equal("16.0", manifest.SupportedOSes![OS.iOS]!.Introduced);
        Assert.Equal("15.0", manifest.SupportedOSes![OS.macOS]!.Deprecated);
        var enabled = Key(manifest, "Enabled");
        // presence: required maps to RequirementType.Always, and the YAML default true stays a
        // boolean.
        Assert.Equal((KeySchema.DataTypes.Boolean, true, KeySchema.RequirementType.Always), (enabled.DataType, enabled.DefaultValue, enabled.Requirement));
        var count = Key(manifest, "Count");
        // YAML integers come back as long, so 3 compares as 3L.
        Assert.Equal((3L, 1L, 10L), (count.DefaultValue, count.RangeMin, count.RangeMax));
        Assert.Equal(new object[] { "fast", "slow" }, Key(manifest, "Mode").RangeList!.Value);
        var server = Key(manifest, "Server");
        Assert.Equal(KeySchema.DataTypes.Dictionary, server.DataType);
        Assert.Equal(443L, Key(server, "Port").DefaultValue);
        // The <url> subtype turns into this regular expression as the key's Format.
        Assert.Equal(@"^https?://.+$", Key(server, "Host").Format);
        // The array's item key Rule keeps its own dictionary type and subkeys.
        var rule = Key(Key(manifest, "Rules"), "Rule");
        Assert.Equal(KeySchema.DataTypes.Dictionary, rule.DataType);
        Assert.Equal(0.5, Key(rule, "Weight").DefaultValue);
    }

    // valuetype (through ValueTypeStringEnumConverter), subtype and format give the string format;
    // null expects no format.
    [Theory]
    [InlineData("type: <string>, valuetype: email", "a@b.c")]
    [InlineData("type: <string>, valuetype: url", "https://example.com/x")]
    [InlineData("type: <string>, valuetype: uuid", "12345678-abcd-ABCD-1234-123456789abc")]
    [InlineData("type: <string>, valuetype: timestamp", "2024-01-31T09:05:00+0100")]
    [InlineData("type: <string>, valuetype: localtime", "2024-01-31T09:05:00")]
    [InlineData("type: <string>, subtype: <email>", "a@b.c")]
    [InlineData("type: <string>, format: ^x$, valuetype: email", "x")]
    [InlineData("type: <string>, valuetype: domain-prefix", null)]
    [InlineData("type: <integer>, valuetype: email", null)]
    public void MapsStringFormats(string attributes, string? matching)
    {
        // Builds a one-key model for each row; when a format is expected, it is compiled as a
        // regex and must match the sample. The row with both format and valuetype expects a
        // pattern that matches the bare "x". Rows with domain-prefix, or with a valuetype on an
        // integer, expect no format.
        var format = Key(Model($"- {{key: K, {attributes}}}"), "K").Format;

        // A null sample means the row expects no Format at all.
        if (matching == null) { Assert.Null(format); }
        else { Assert.Matches(new Regex(format!), matching); }
    }

    /// <summary>
    /// The rows show the conversion rules: only lowercase booleans convert ("True" gives null), and
    /// "4.2" is not an integer. A quoted '7' stays the string "7". Defaults for &lt;data&gt;,
    /// &lt;array&gt; and &lt;dictionary&gt; are dropped.
    /// </summary>
    [Theory]
    [InlineData("<boolean>", "false", false)]
    [InlineData("<boolean>", "True", null)]
    [InlineData("<integer>", "42", 42L)]
    [InlineData("<integer>", "4.2", null)]
    [InlineData("<real>", "1.5", 1.5)]
    [InlineData("<string>", "'7'", "7")]
    [InlineData("<data>", "abc", null)]
    [InlineData("<array>", "[1]", null)]
    [InlineData("<dictionary>", "{a: 1}", null)]
    public void ConvertsDefaultsToKeyType(string type, string yamlDefault, object? expected)
    {
        // YAML numbers read the same under a culture with comma decimals.
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE the comma is the decimal separator, so "1.5" only reads as 1.5 if loading
        // parses numbers without the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var key = Key(Model($"- {{key: K, type: '{type}', default: {yamlDefault}}}"), "K");
        // The culture is put back before the assertions so a failing assertion does not leave
        // de-DE set.
        CultureInfo.CurrentCulture = culture;

        // The DataType name, lowercased, must equal the type without its angle brackets; for
        // example "<integer>" becomes "integer".
        Assert.Equal((type.Trim('<', '>'), expected), (key.DataType.ToString()!.ToLowerInvariant(), key.DefaultValue));
    }

    [Fact]
    public void ConvertsRangesAndDropsWhatDoesNotFitTheType()
    {
        // Values that do not fit the key's type are dropped one by one. "lots" leaves RangeMax
        // null, and "two" is removed from the rangelist, leaving 1 and 3. The date rangelist
        // [never] becomes null. The unknown <float> type leaves DataType, default and range all
        // null.
        var manifest = Model("""
            - {key: Int, type: <integer>, range: {min: -5, max: lots}, rangelist: [1, two, 3]}
            - {key: Date, type: <date>, range: {min: '2024-01-31T09:05:00Z'}, rangelist: [never]}
            - {key: Odd, type: <float>, default: 1, range: {min: 1}}
            """);

        var integer = Key(manifest, "Int");
        Assert.Equal((-5L, null), (integer.RangeMin, integer.RangeMax));
        Assert.Equal(new object[] { 1L, 3L }, integer.RangeList!.Value);
        var date = Key(manifest, "Date");
        // The date minimum is compared as a DateTimeOffset, so the check is on the instant the
        // YAML timestamp names.
        Assert.Equal(new DateTimeOffset(2024, 1, 31, 9, 5, 0, TimeSpan.Zero), new DateTimeOffset((DateTime)date.RangeMin!));
        Assert.Null(date.RangeList);
        var odd = Key(manifest, "Odd");
        Assert.Equal((null, null, null), (odd.DataType, odd.DefaultValue, odd.RangeMin));
    }

    [Fact]
    public void RecursesIntoSubkeysUntilASelfReferenceRepeats()
    {
        // The &node anchor and *node alias make Child's subkeys the same YAML list as Node's,
        // which is a self reference.
        var manifest = Model("""
            - key: Node
              type: <dictionary>
              subkeys: &node
              - {key: Name, type: <string>}
              - {key: Child, type: <dictionary>, subkeys: *node}
            - key: Map
              type: <dictionary>
              subkeys:
              - {key: ANY, type: <integer>, presence: required}
            """);

        // Child expands once into Name and Child, but the Child inside it has null Subkeys:
        // recursion stops when the same reference comes up again.
        var child = Key(Key(manifest, "Node"), "Child");
        Assert.Equal(["Name", "Child"], child.Subkeys!.Select(key => key.Name));
        Assert.Null(Key(child, "Child").Subkeys);
        // A dictionary whose only subkey is ANY becomes a "{{key}}" string key and a "{{value}}"
        // key with ANY's type, and both take its required presence.
        var map = Key(manifest, "Map").Subkeys!;
        Assert.Equal(["{{key}}", "{{value}}"], map.Select(key => key.Name));
        Assert.Equal([KeySchema.DataTypes.String, KeySchema.DataTypes.Integer], map.Select(key => key.DataType!.Value));
        Assert.All(map, key => Assert.Equal(KeySchema.RequirementType.Always, key.Requirement));
    }

    [Fact]
    public void KeysInheritSupportedOSesFromPayloadAndParentKey()
    {
        var manifest = Model("""
            - {key: Plain, type: <string>}
            - {key: Later, type: <string>, supportedOS: {iOS: {introduced: '17.0'}}}
            - {key: NotMac, type: <string>, supportedOS: {macOS: {introduced: n/a}}}
            - {key: TV, type: <string>, supportedOS: {tvOS: {introduced: '17.0'}}}
            - key: Parent
              type: <dictionary>
              supportedOS: {iOS: {introduced: '17.0'}}
              subkeys:
              - {key: Child, type: <string>}
            """);

        // A key without its own supportedOS shares the payload's instance. So does a key that only
        // names tvOS, which the payload does not list.
        Assert.Same(manifest.SupportedOSes, Key(manifest, "Plain").SupportedOSes);
        Assert.Same(manifest.SupportedOSes, Key(manifest, "TV").SupportedOSes);
        var later = Key(manifest, "Later").SupportedOSes!;
        // Later overrides iOS with 17.0 and keeps macOS 13.0 from the payload.
        Assert.Equal(("17.0", "13.0"), (later[OS.iOS]!.Introduced, later[OS.macOS]!.Introduced));
        // An introduced value of n/a removes macOS, leaving only iOS.
        Assert.Equal(new[] { OS.iOS }, Key(manifest, "NotMac").SupportedOSes!.AllModels);
        var parent = Key(manifest, "Parent");
        // A subkey without supportedOS takes its parent key's instance, not the payload's.
        Assert.Same(parent.SupportedOSes, Key(parent, "Child").SupportedOSes);
        Assert.Equal("17.0", parent.SupportedOSes![OS.iOS]!.Introduced);
    }

    [Fact]
    public void SupportedOSEntriesLoadedSeparatelyCompareByValue()
    {
        // The entry nests shared-iPad and user-enrollment settings, each with its own
        // allowed-scopes list.
        const string yaml = "payload: {payloadtype: com.example, supportedOS: {iOS: {introduced: '16.0', allowed-scopes: [system], "
            + "sharedipad: {mode: allowed, allowed-scopes: [user]}, userenrollment: {mode: allowed}}}}";
        var first = ManifestLoader.LoadAppleYAML(yaml).Payload!.SupportedOSes!;
        var second = ManifestLoader.LoadAppleYAML(yaml).Payload!.SupportedOSes!;

        // Two separate loads give distinct objects, so Equals must compare by value.
        Assert.True(first.Equals(second));
        // Changing one nested scope list makes them unequal, which shows that equality looks into
        // the shared-iPad settings.
        second.iOS!.SharedIPad!.AllowedScopes = ["system"];
        Assert.False(first.Equals(second));
    }

    [Theory]
    [InlineData("payloadkeys: [{key: A", "Could not parse bad.yaml as an Apple YAML Schema.")]
    [InlineData("payloadkeys: {key: A}", "Could not parse bad.yaml as an Apple YAML Schema.")]
    [InlineData("payloadkeys: [{key: A, repetition: {min: x}}]", "Could not parse bad.yaml as an Apple YAML Schema.")]
    [InlineData("payloadkeys: [{key: A, type: <string>, valuetype: bogus}]", "Could not parse bad.yaml as an Apple YAML Schema.")]
    [InlineData(null, "Failed to load input manifest bad.yaml.")]
    public void ReportsAFileThatCannotBeReadAsASchema(string? content, string message)
    {
        // The rows cover unterminated YAML, a mapping where a list is needed, a non-numeric
        // repetition and an unknown valuetype. A null row writes no file, which gives the load
        // error instead of the parse error.
        var dir = Directory.CreateTempSubdirectory().FullName;
        string input = Path.Combine(dir, "bad.yaml"), output = Path.Combine(dir, "out.plist");
        if (content != null) { File.WriteAllText(input, content); }

        // "-i apple" selects the Apple YAML reader for the input.
        var (code, error) = Run("-f", "pfm", "-i", "apple", "-o", output, input);
        // Failure is exit code 1 with exactly this message; Trim drops the trailing newline.
        Assert.Equal((1, message), (code, error.Trim()));
        // No output file is written when reading fails.
        Assert.False(File.Exists(output));
    }
}
