/*
 * Tests for manifest standardization. A LocalManifestRepository reads original plist manifests
 * from one folder and writes one standardized file per domain, or per platform, into
 * "standardized-manifests/" under its root. It then re-runs the check when its folder's watcher
 * sees changes. A BundledManifestRepository reads standardized files back. DomainMerger and
 * StandardizationSettings are also checked directly. The helpers build plists from nested
 * dictionaries and arrays and read them back as List<object> and Dictionary<string, object>, which
 * is what the casts in the assertions rely on.
 */
using System.Collections.Concurrent;
using Claunia.PropertyList;
using Xunit;
using NORSANEX.Manifests;
using Status = NORSANEX.Manifests.UpdateResultsItem.UpdateStatuses;

namespace Tests;

public class StandardizationTests
{
    /// <summary>
    /// The trailing slash lets callers append file names by plain string concatenation.
    /// </summary>
    static string TempDir() => Directory.CreateTempSubdirectory("std").FullName + "/";
    static void Plist(string path, object root) => PropertyListParser.SaveAsXml(NSObject.Wrap(root), new FileInfo(path));
    static Dictionary<string, object> Read(string path) => ((NSDictionary)PropertyListParser.Parse(path)).ToDictionary();
    /// <summary>
    /// The extra pairs come first and pfm_name and pfm_type are appended after them, so
    /// ToDictionary would throw on a duplicate key if "more" also held either of those names.
    /// </summary>
    static Dictionary<string, object> Key(string name, params (string, object)[] more) => more.Append(("pfm_name", name)).Append(("pfm_type", "string")).ToDictionary();
    /// <summary>
    /// As with Key, "more" must not contain pfm_domain, or ToDictionary throws on the duplicate.
    /// </summary>
    static Dictionary<string, object> Manifest(string domain, params (string, object)[] more) => more.Append(("pfm_domain", domain)).ToDictionary();
    /// <summary>
    /// Returns subkey names in stored order, since the assertions check merge order as well as
    /// membership.
    /// </summary>
    static List<string> Names(Dictionary<string, object> manifest) => ((List<object>)manifest["pfm_subkeys"]).Cast<Dictionary<string, object>>().Select(key => (string)key["pfm_name"]).ToList();

    static void WaitFor(Func<bool> condition)
    {
        // Polls at most 200 times at 50 ms each, about ten seconds, then asserts once more so that
        // a timeout fails the test.
        for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    [Fact]
    public async Task LocalRepositoryStandardizesOriginalsAndFollowsTheirChanges()
    {
        // std is where the repository writes its output, beneath root rather than beside the
        // originals.
        string root = TempDir(), orig = TempDir(), std = root + "standardized-manifests/";
        // a1 and a2 share a domain and are expected to merge into one file, with a1's keys first.
        Plist(orig + "a1.plist", Manifest("com.example.a", ("pfm_subkeys", new object[] { Key("One"), Key("PayloadDisplayName") })));
        Plist(orig + "a2.plist", Manifest("com.example.a", ("pfm_subkeys", new object[] { Key("Two") })));
        // This file has no pfm_domain; its name ties it to com.example.a, and its Three key is
        // expected after both originals' keys.
        Plist(orig + "com.example.a manifest-support.plist", new Dictionary<string, object> { ["pfm_subkeys"] = new object[] { Key("Three") } });
        // An image named after the domain is expected to become pfm_cydatra_icon in the output.
        File.WriteAllBytes(orig + "com.example.a.png", [1, 2, 3]);
        // The Configuration domain is expected to be written as Configuration.plist, with
        // pfm_domain "" and result key "".
        Plist(orig + "config.plist", Manifest("Configuration", ("pfm_platforms", new object[] { "macOS" }),
            ("pfm_subkeys", new object[] { Key("Name", ("pfm_value_placeholder", "XXXXXXXXXX")) })));
        // This exclusion removes a key whenever IOSOnly is present.
        var excludeIOSOnly = new object[] { new Dictionary<string, object> { ["pfm_target_conditions"] = new object[] { new Dictionary<string, object> { ["pfm_target"] = "IOSOnly", ["pfm_present"] = true } } } };
        // A manifest with two platforms is expected to split into one file per platform; macOS
        // loses IOSOnly and, with it, the exclusion that refers to it.
        Plist(orig + "multi.plist", Manifest("com.example.multi", ("pfm_platforms", new object[] { "iOS", "macOS" }),
            ("pfm_subkeys", new object[] { Key("Both", ("pfm_exclude", excludeIOSOnly)), Key("IOSOnly", ("pfm_platforms", new object[] { "iOS" })) })));

        var repository = new LocalManifestRepository(new Uri(root), new Uri(orig));
        await repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        Assert.Empty(repository.Status.Exceptions);
        // Ordinal order puts "Configuration.plist" first because 'C' (0x43) sorts before 'c'
        // (0x63).
        Assert.Equal(["Configuration.plist", "com.example.a.plist", "com.example.multi-iOS.plist", "com.example.multi-macOS.plist"],
            Directory.GetFiles(std).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        Assert.Equal(new Dictionary<string, Status> { ["com.example.a"] = Status.Updated, [""] = Status.Updated, ["com.example.multi"] = Status.Updated },
            repository.Status.LastResults!.ToDictionary(result => result.Key, result => result.Value.Status));

        var a = Read(std + "com.example.a.plist");
        Assert.Equal(["One", "PayloadDisplayName", "Two", "Three"], Names(a));
        Assert.Equal(new byte[] { 1, 2, 3 }, a["pfm_cydatra_icon"]);
        // PayloadDisplayName, at index 1, is expected to be marked as not user visible.
        Assert.Equal(false, ((List<object>)a["pfm_subkeys"]).Cast<Dictionary<string, object>>().ElementAt(1)["pfm_cydatra_user_visible"]);
        var configuration = Read(std + "Configuration.plist");
        Assert.Equal("", configuration["pfm_domain"]);
        // The placeholder is expected under a pfm_cydatra_ key with a value different from the
        // original.
        Assert.Equal("A1B2C3D4E5", ((Dictionary<string, object>)((List<object>)configuration["pfm_subkeys"])[0])["pfm_cydatra_value_placeholder"]);
        var iOS = Read(std + "com.example.multi-iOS.plist");
        var macOS = Read(std + "com.example.multi-macOS.plist");
        Assert.Equal(["Both", "IOSOnly"], Names(iOS));
        Assert.Equal(["Both"], Names(macOS));
        Assert.True(((Dictionary<string, object>)((List<object>)iOS["pfm_subkeys"])[0]).ContainsKey("pfm_exclude"));
        Assert.False(((Dictionary<string, object>)((List<object>)macOS["pfm_subkeys"])[0]).ContainsKey("pfm_exclude"));

        // Later checks are started by the folder's watcher; every non-empty outcome is kept.
        var outcomes = new ConcurrentQueue<Dictionary<string, UpdateResultsItem>>();
        // The handler is attached after the first check finishes, so only checks started by the
        // watcher are recorded, and empty results are skipped.
        repository.Status.PropertyChanged += (_, e) => { if (e.PropertyName == "LastResults" && repository.Status.LastResults is { Count: > 0 } results) outcomes.Enqueue(results); };
        bool Reported(string domain, Status status) => outcomes.Any(results => results.TryGetValue(domain, out var item) && item.Status == status);

        // Replacing Two with Four is expected to keep that key's position between a1's keys and
        // the support file's key.
        Plist(orig + "a2.plist", Manifest("com.example.a", ("pfm_subkeys", new object[] { Key("Four") })));
        WaitFor(() => Reported("com.example.a", Status.Updated));
        Assert.Equal(["One", "PayloadDisplayName", "Four", "Three"], Names(Read(std + "com.example.a.plist")));
        // Only the domain whose files changed is expected to be reported.
        Assert.DoesNotContain(outcomes, results => results.ContainsKey("com.example.multi"));

        File.Delete(orig + "multi.plist");
        WaitFor(() => Reported("com.example.multi", Status.Removed));
        // Deleting the only original for a domain removes both of its per-platform outputs.
        Assert.Equal(["Configuration.plist", "com.example.a.plist"], Directory.GetFiles(std).Select(Path.GetFileName).Order(StringComparer.Ordinal));
    }

    [Fact]
    public async Task ChecksStartedTogetherRunOneAfterTheOther()
    {
        // Enough pool threads that the two checks can run side by side.
        ThreadPool.SetMinThreads(8, 8);
        string orig = TempDir();
        Plist(orig + "config.plist", Manifest("Configuration", ("pfm_platforms", new object[] { "macOS" }), ("pfm_subkeys", new object[] { Key("Name") })));
        // Forty domains make a check long enough for the two calls below to overlap.
        for (int i = 0; i < 40; i++) Plist(orig + $"d{i}.plist", Manifest($"com.example.d{i}", ("pfm_subkeys", new object[] { Key("One") })));
        string together = TempDir(), alone = TempDir();
        var repository = new LocalManifestRepository(new Uri(together), new Uri(orig));

        // Both checks write into the same folder at once; their combined output must equal one
        // check run alone.
        await Task.WhenAll(repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None), repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None));
        // A separate repository writing to its own folder provides the reference output.
        await new LocalManifestRepository(new Uri(alone), new Uri(orig)).CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        Assert.Empty(repository.Status.Exceptions);
        var files = Directory.GetFiles(alone, "*", SearchOption.AllDirectories).Select(path => Path.GetRelativePath(alone, path)).Order().ToList();
        // Compares relative paths first, so an extra or missing file fails before any bytes are
        // compared.
        Assert.Equal(files, Directory.GetFiles(together, "*", SearchOption.AllDirectories).Select(path => Path.GetRelativePath(together, path)).Order());
        Assert.All(files, file => Assert.Equal(File.ReadAllBytes(alone + file), File.ReadAllBytes(together + file)));
    }

    [Theory]
    [InlineData(true, typeof(RepositoryOriginalFolderDoesNotExistException))]
    [InlineData(false, typeof(RepositoryOriginalFolderEmptyException))]
    public async Task LocalRepositoryReportsAMissingOrEmptyFolder(bool deleteFolder, Type expected)
    {
        string orig = TempDir();
        var repository = new LocalManifestRepository(new Uri(TempDir()), new Uri(orig));
        // The folder is removed only after the repository is built, so the error must come from
        // the check itself.
        if (deleteFolder) Directory.Delete(orig);

        await repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        // Exactly one exception is expected, and a failed first check leaves the repository not
        // ready.
        Assert.IsType(expected, Assert.Single(repository.Status.Exceptions));
        Assert.False(repository.IsReady);
    }

    [Fact]
    public async Task BundledRepositoryReadsStandardizedManifests()
    {
        string std = TempDir();
        // Two timestamps nine days apart; the later one is expected as the most recent.
        DateTime earlier = new(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), later = earlier.AddDays(9);
        // Files placed straight into the bundled folder are read as already standardized, with
        // their icon taken from the pfm_cydatra_ keys.
        Plist(std + "x.plist", Manifest("com.x", ("pfm_cydatra_icon", new byte[] { 7, 8 }), ("pfm_cydatra_icon_is_template", true), ("pfm_cydatra_last_modification", earlier)));
        Plist(std + "y.plist", Manifest("com.y", ("pfm_cydatra_last_modification", later)));
        var repository = new BundledManifestRepository(new Uri(std));

        var manifests = repository.LoadManifests(repository.EnumerateStandardizedManifests());
        Assert.Equal(["com.x", "com.y"], manifests.Values.Select(manifest => (string)manifest["pfm_domain"]).Order());
        var icon = repository.IconDataForDomain("com.x");
        Assert.Equal(new byte[] { 7, 8 }, icon.Data);
        Assert.True(icon.IsTemplate);
        // A domain with no icon key yields null rather than empty data.
        Assert.Null(repository.IconDataForDomain("com.y"));
        // Converted to UTC before comparing, because the stored value was written as UTC.
        Assert.Equal(later, (await repository.FindMostRecentModificationDate()).ToUniversalTime());
    }

    [Fact]
    public void NewChildrenOfAMergedSubkeyTakeThatSubkeysPlatforms()
    {
        var target = Manifest("com.m", ("pfm_platforms", new List<object> { "iOS", "macOS" }), ("pfm_subkeys", new List<object> { Key("Server") }));
        // The source's Server is limited to macOS and brings a child, Host, that the target's
        // Server lacks.
        var source = Manifest("com.m", ("pfm_platforms", new List<object> { "iOS", "macOS" }),
            ("pfm_subkeys", new List<object> { Key("Server", ("pfm_platforms", new List<object> { "macOS" }), ("pfm_subkeys", new List<object> { Key("Host") })) }));

        var server = (Dictionary<string, object>)((List<object>)DomainMerger.MergeManifests([target, source])["pfm_subkeys"]).Single();

        // Host declares no platforms of its own but is expected to receive Server's ["macOS"].
        Assert.Equal(["macOS"], (List<object>)((Dictionary<string, object>)((List<object>)server["pfm_subkeys"]).Single())["pfm_platforms"]);
    }

    [Fact]
    public void SettingsKeepTheirIconDirectoriesAndCompareThemByValue()
    {
        var settings = new StandardizationSettings { SortOrder = ["com.a"], IconSearchDirectories = [new Uri("/icons/")] };

        // Round-trips through the property-list form.
        var readBack = StandardizationSettings.FromPropertyList(settings.ToPropertyList());

        // The URI must come back with its OriginalString unchanged.
        Assert.Equal("/icons/", Assert.Single(readBack.IconSearchDirectories!).OriginalString);
        // A separately built instance with its own lists must still compare equal, so Equals
        // compares the contents.
        Assert.True(new StandardizationSettings { SortOrder = ["com.a"], IconSearchDirectories = [new Uri("/icons/")] }.Equals(settings));
    }
}
