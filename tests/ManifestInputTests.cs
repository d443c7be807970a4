/*
 * Feeds the converter inputs that are not manifests: a bare preference plist, a bundle directory
 * with localized strings, and a JSON schema. It then reads back the ProfileCreator-format manifest
 * each run writes. All files live under one temporary directory created once for the class. Run
 * derives each output path from its input, and Subkey and ItemTypes walk the pfm_subkeys of the
 * result. One test calls PlistToManifestConverter.Convert directly to check type inference and
 * array-item merging, and the failure cases read error text through ManifestConverterTests.Run.
 */
using Claunia.PropertyList;
using NORSANEX.Manifests;
using NORSANEX.Manifests.CLI;
using Xunit;

namespace Tests;

// Preference plists, manifest bundles and Renlemex schemas through ManifestConverter (issue 6).
[Collection("Console")]
public class ManifestInputTests
{
    /// <summary>
    /// The static initializer runs once, so every test in the class writes into the same directory
    /// and file names must not collide.
    /// </summary>
    static readonly string Dir = Directory.CreateTempSubdirectory().FullName;

    static string Write(string relativePath, string content)
    {
        string path = Path.Combine(Dir, relativePath);
        // Creating the whole parent chain lets nested bundle paths be written in one call.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    // Runs the program on input (format detected) and reads the manifest it wrote.
    static NSDictionary Run(string input)
    {
        // TrimEnd keeps the output beside a directory input: "B.bundle/" becomes
        // "B.bundle.out.plist", not a file inside the bundle.
        string output = input.TrimEnd('/') + ".out.plist";
        Assert.Equal(0, Commands.Main(new[] { "-f", "profilecreator", "-o", output, input }));
        return (NSDictionary)PropertyListParser.Parse(output);
    }

    static NSDictionary Subkey(NSDictionary parent, string name) =>
        ((NSArray)parent["pfm_subkeys"]).OfType<NSDictionary>().Single(subkey => subkey.TryGetValue("pfm_name", out var n) && n.ToString() == name);

    static string[] ItemTypes(NSDictionary array) =>
        ((NSArray)array["pfm_subkeys"]).OfType<NSDictionary>().Select(item => item["pfm_type"].ToString()!).ToArray();

    [Fact]
    public void PlistInputTakesItsDomainFromTheFileName()
    {
        // The domain is the file name minus .plist: com.example.app.plist gives com.example.app.
        var manifest = Run(Write("com.example.app.plist", PFMSerializationTests.Plist("<key>Count</key><integer>3</integer>")));
        Assert.Equal("com.example.app", manifest["pfm_domain"].ToString());
        Assert.Equal("integer", Subkey(manifest, "Count")["pfm_type"].ToString());
        // PayloadType is not in the input plist; the converter adds it to the manifest.
        Assert.Equal("string", Subkey(manifest, "PayloadType")["pfm_type"].ToString());
    }

    [Fact]
    public void BundleReadsLocalizableStringsIntoTitlesAndDescriptions()
    {
        Write("B.bundle/Contents/Resources/com.example.bundle.manifest", PFMSerializationTests.Plist(
            "<key>pfm_name</key><string>Root</string><key>pfm_subkeys</key><array><dict><key>pfm_name</key><string>Key1</string><key>pfm_type</key><string>string</string></dict></array>"));
        // Each key is a pfm_name, a dot and a field name, which ties the string to the schema with
        // that pfm_name.
        Write("B.bundle/Contents/Resources/en.lproj/Localizable.strings",
            "\"Root.pfm_title\" = \"Bundle Title\";\n\"Root.pfm_description\" = \"Bundle Desc\";\n\"Key1.pfm_title\" = \"Key One\";\n\"Key1.pfm_description\" = \"Key one desc\";\n");
        var manifest = Run(Path.Combine(Dir, "B.bundle"));
        Assert.Equal("com.example.bundle", manifest["pfm_domain"].ToString());
        Assert.Equal("Bundle Title", manifest["pfm_title"].ToString());
        Assert.Equal("Bundle Desc", manifest["pfm_description"].ToString());
        // The root title is also used as the default of the PayloadDisplayName subkey.
        Assert.Equal("Bundle Title", Subkey(manifest, "PayloadDisplayName")["pfm_default"].ToString());
        Assert.Equal("Key One", Subkey(manifest, "Key1")["pfm_title"].ToString());
        Assert.Equal("Key one desc", Subkey(manifest, "Key1")["pfm_description"].ToString());
    }

    [Fact]
    public void RenlemexSchemaBecomesManifest()
    {
        // The .json name gives the domain com.example.schema in the same way plist names do.
        var manifest = Run(Write("com.example.schema.json", """
            {"title": "Schema", "properties": {
              "Name": {"type": "string", "default": "n", "options": {"inputAttributes": {"placeholder": "ph"}}},
              "Level": {"type": "integer", "enum": [1, 2], "options": {"enum_titles": ["One", "Two"]}},
              "List": {"type": "array", "items": {"type": "number"}}}}
            """));
        Assert.Equal("com.example.schema", manifest["pfm_domain"].ToString());
        Assert.Equal("Schema", manifest["pfm_title"].ToString());
        Assert.Equal("n", Subkey(manifest, "Name")["pfm_default"].ToString());
        // The schema's inputAttributes placeholder becomes pfm_value_placeholder, and enum_titles
        // become range list titles in enum order.
        Assert.Equal("ph", Subkey(manifest, "Name")["pfm_value_placeholder"].ToString());
        Assert.Equal(new[] { "One", "Two" }, ((NSArray)Subkey(manifest, "Level")["pfm_range_list_titles"]).Select(t => t.ToString()));
        // Array items of JSON type number become real.
        Assert.Equal(new[] { "real" }, ItemTypes(Subkey(manifest, "List")));
    }

    static NSDictionary Dict(string key, object value) => new() { { key, value } };

    [Fact]
    public void BuilderTellsTypesApartAndMergesArrayItems()
    {
        var plist = new NSDictionary
        {
            { "PayloadType", "com.example.payload" },
            { "PayloadIdentifier", "com.example.payload.1" },
            { "Flag", true }, { "Ratio", 1.5 }, { "Count", 3 },
            { "Mixed", new NSArray(new NSNumber(1), new NSNumber(2.5), new NSNumber(true), new NSNumber(2)) },
            // {a} and {b} are compatible and merge; a string "a" clashes with the integer one.
            { "Items", new NSArray(Dict("a", 1), Dict("b", "x"), Dict("a", "s")) },
        };
        // The domain here comes from PayloadType in the plist, not from the first argument.
        var manifest = PlistToManifestConverter.Convert("unused", plist, OutputFormat.BasePFM);
        Assert.Equal("com.example.payload", manifest["pfm_domain"].ToString());
        // PayloadIdentifier must appear exactly once among the subkeys, so it is not duplicated.
        Assert.Single(((NSArray)manifest["pfm_subkeys"]).OfType<NSDictionary>(), subkey => subkey["pfm_name"].ToString() == "PayloadIdentifier");
        Assert.Equal("boolean", Subkey(manifest, "Flag")["pfm_type"].ToString());
        Assert.Equal("real", Subkey(manifest, "Ratio")["pfm_type"].ToString());
        Assert.Equal("integer", Subkey(manifest, "Count")["pfm_type"].ToString());
        // Item types are the distinct types in first-seen order: 1 gives integer, 2.5 real, true
        // boolean, and the later 2 adds nothing, leaving three items.
        Assert.Equal(new[] { "integer", "real", "boolean" }, ItemTypes(Subkey(manifest, "Mixed")));
        var items = ((NSArray)Subkey(manifest, "Items")["pfm_subkeys"]).OfType<NSDictionary>().ToArray();
        // {a: 1} and {b: "x"} merge into one item holding a and b; {a: "s"} clashes on a's type
        // and starts a second item.
        Assert.Equal(2, items.Length);
        Assert.Equal(new[] { "integer", "string" }, ItemTypes(items[0]));
        Assert.Equal(new[] { "string" }, ItemTypes(items[1]));
    }

    [Theory]
    [InlineData("ref.json", """{"properties": {"A": {"anyOf": [{"$ref": "#/definitions/a"}]}}}""", "JSON references are not supported")]
    [InlineData("broken.json", """{"properties": {"A": {"type": ["string", "null"]}}}""", "Could not parse broken.json as a Renlemex JSON Schema")]
    [InlineData(".plist", "<plist version=\"1.0\"><dict/></plist>", "Could not extract a usable input file name")]
    public void BadInputsGiveTheirErrors(string fileName, string content, string message)
    {
        // A new Guid folder per case keeps the exact file name, even the bare ".plist", and keeps
        // cases apart in the shared directory.
        string input = Write(Path.Combine(Guid.NewGuid().ToString(), fileName), content);
        (int exitCode, string error) = ManifestConverterTests.Run("-f", "pfm", "-o", input + ".out", input);
        Assert.Equal(1, exitCode);
        // Contains is used because the message may sit inside longer error text.
        Assert.Contains(message, error);
    }
}
