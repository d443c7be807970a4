/*
 * Tests GitHubManifestRepository against a ContentServer that serves a temporary folder laid out
 * as owner/repo/branch/. Before each use, the static UserContentHostUri is pointed at that server.
 * Index builds the plist index the repository downloads, and Write and Manifest fill the served
 * files. The tests cover a full download followed by an incremental one, error statuses, address
 * and branch checks, index parsing, and the helpers that compare two indexes.
 */
using Claunia.PropertyList;
using NORSANEX.Manifests;
using RepositoryContentServer;
using Xunit;
using Status = NORSANEX.Manifests.UpdateResultsItem.UpdateStatuses;
using Validation = NORSANEX.Manifests.GitHubRepositoryStatus.ValidationStatuses;

namespace Tests;

public class GitHubRepositoryTests
{
    const string Address = "https://github.com/owner/repo";
    /// <summary>
    /// Day is a fixed UTC timestamp used as a modification date; parsed dates are compared after
    /// ToUniversalTime.
    /// </summary>
    static readonly DateTime Day = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Groups the entries by Group. Each group becomes a dictionary keyed by the file name without
    /// its extension, so "Manifests/ManifestsApple/com.example.a.plist" is stored under
    /// "com.example.a" with its path, its modified date and version 1. NSObject.Wrap then turns the
    /// result into an XML plist.
    /// </summary>
    static string Index(params (string Group, string Path, DateTime Modified)[] entries) =>
        NSObject.Wrap(entries.GroupBy(entry => entry.Group).ToDictionary(group => group.Key, group => (object)group.ToDictionary(
            entry => Path.GetFileNameWithoutExtension(entry.Path),
            entry => (object)new Dictionary<string, object> { ["path"] = entry.Path, ["modified"] = entry.Modified, ["version"] = 1 }))).ToXmlPropertyList();

    static void Write(string path, string text)
    {
        // Creates the parent folders first, since the served and local trees are nested several
        // levels deep.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// A minimal manifest plist; the configuration file passes an empty domain.
    /// </summary>
    static string Manifest(string domain, string title) =>
        PFMSerializationTests.Plist($"<key>pfm_domain</key><string>{domain}</string><key>pfm_title</key><string>{title}</string>");

    static IndexItem Item(string path, DateTime? modified) => new IndexItem { Path = path, Modified = modified };

    [Fact]
    public async Task DownloadsTheServedIndexThenOnlyItsChanges()
    {
        // The served folder ends in owner/repo/master/, so it matches Address and the default
        // branch. The server is started three levels above it, so request paths begin with
        // owner/repo/master.
        string served = PFMSerializationTests.TempDirectory() + "/owner/repo/master/", local = PFMSerializationTests.TempDirectory() + "/";
        string config = "Manifests/ManifestsApple/Configuration.plist", a = "Manifests/ManifestsApple/com.example.a.plist", b = "Manifests/ManifestsApple/com.example.b.plist";
        Write(served + config, Manifest("", "Config"));
        Write(served + a, Manifest("com.example.a", "A1"));
        Write(served + b, Manifest("com.example.b", "B1"));
        Write(served + "Manifests/index", Index(("ManifestsApple", config, Day), ("ManifestsApple", a, Day), ("ManifestsApple", b, Day)));
        using ContentServer server = ContentServer.Start(served + "../../../");
        // Sends the repository's downloads to the local server.
        GitHubManifestRepository.UserContentHostUri = server.RootUri;

        var repository = new GitHubManifestRepository(new Uri(local), Address);
        await repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        Assert.Empty(repository.Status.Exceptions);
        Assert.Equal(Validation.Valid, repository.Status.ValidationStatus);
        Assert.True(repository.IsReady);
        // Each downloaded manifest lands in standardized-manifests under its own file name; an
        // ordinal sort keeps the comparison stable.
        Assert.Equal(["Configuration.plist", "com.example.a.plist", "com.example.b.plist"],
            Directory.GetFiles(local + "standardized-manifests").Select(Path.GetFileName).Order(StringComparer.Ordinal));

        // a is newer and b is gone; the configuration changes on the server but keeps its date, so it is not fetched.
        Write(served + config, Manifest("", "Config2"));
        Write(served + a, Manifest("com.example.a", "A2"));
        // The new index drops b and moves a's date one day later.
        Write(served + "Manifests/index", Index(("ManifestsApple", config, Day), ("ManifestsApple", a, Day.AddDays(1))));
        await repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        Assert.Empty(repository.Status.Exceptions);
        // "Config<" shows that the old title is still followed by its closing tag, so the changed
        // configuration was not downloaded again.
        Assert.Contains("Config<", File.ReadAllText(local + "local-originals/" + config));
        Assert.Contains("A2", File.ReadAllText(local + "local-originals/" + a));
        // The removed manifest disappears from both the originals and the standardized folder.
        Assert.False(File.Exists(local + "local-originals/" + b));
        Assert.Contains("A2", File.ReadAllText(local + "standardized-manifests/com.example.a.plist"));
        Assert.False(File.Exists(local + "standardized-manifests/com.example.b.plist"));

        // A new repository on the same folder reads LastUpdates back from disk, so the update time
        // and results must have been saved; the time only needs to match within a second.
        var lastUpdates = new GitHubManifestRepository(new Uri(local), Address).LastUpdates!;
        Assert.Equal(repository.LastUpdates.UpdateTime, lastUpdates.UpdateTime, TimeSpan.FromSeconds(1));
        // The results are sorted by domain so their order does not matter.
        Assert.Equal([("com.example.a", Status.Updated), ("com.example.b", Status.Removed)],
            lastUpdates.UpdateResultsItems.Select(item => (item.Domain!, item.Status)).OrderBy(item => item.Item1));
    }

    [Theory]
    [InlineData(Address, "master", typeof(RepositoryGitHubCouldNotFindException), Validation.Invalid)]
    [InlineData("https://gitlab.com/owner/repo", "master", typeof(RepositoryAddressIsInvalidException), Validation.NotValidated)]
    [InlineData(Address, "bad..name", typeof(RepositoryBranchNameIsInvalidException), Validation.NotValidated)]
    public async Task ReportsAMissingIndexOrAnInvalidAddressOrBranch(string address, string branch, Type expected, Validation validation)
    {
        using ContentServer server = ContentServer.Start(PFMSerializationTests.TempDirectory());
        GitHubManifestRepository.UserContentHostUri = server.RootUri;

        // An empty served folder has no index for the valid address; the other rows fail on the
        // address or the branch before any download.
        var repository = new GitHubManifestRepository(new Uri(PFMSerializationTests.TempDirectory() + "/"), address, branch);
        await repository.CheckForUpdatesAndUpdateAsync(CancellationToken.None);

        // Exactly one exception is recorded. Only the missing index marks the repository Invalid;
        // the bad address and bad branch leave it NotValidated.
        Assert.IsType(expected, Assert.Single(repository.Status.Exceptions));
        Assert.Equal(validation, repository.Status.ValidationStatus);
        Assert.False(repository.IsReady);
    }

    [Theory]
    [InlineData("https://github.com/owner/repo", true)]
    [InlineData("https://www.github.com/owner/repo/", true)]
    [InlineData("https://github.com/owner", false)]
    [InlineData("https://github.com/owner/repo/tree", false)]
    [InlineData("https://example.com/owner/repo", false)]
    [InlineData("not an address", false)]
    public void ChecksAddresses(string address, bool valid) => Assert.Equal(valid, GitHubManifestRepository.IsAddressValid(address));

    /// <summary>
    /// The rows reject an empty name and ".lock" endings. They also reject a component starting
    /// with ".", "..", spaces, "~", control characters, leading, trailing or doubled slashes, a
    /// trailing ".", a lone "@" and backslashes.
    /// </summary>
    [Theory]
    [InlineData("master", true)]
    [InlineData("feature/x-1", true)]
    [InlineData("", false)]
    [InlineData("a.lock", false)]
    [InlineData("a/.b", false)]
    [InlineData("a..b", false)]
    [InlineData("a b", false)]
    [InlineData("a~1", false)]
    [InlineData("a\u0001", false)]
    [InlineData("/a", false)]
    [InlineData("a/", false)]
    [InlineData("a//b", false)]
    [InlineData("a.", false)]
    [InlineData("@", false)]
    [InlineData("a\\b", false)]
    public void ChecksBranchNames(string branch, bool valid) => Assert.Equal(valid, GitHubManifestRepository.IsBranchNameValid(branch));

    [Fact]
    public void ProcessIndexKeepsContainedEntriesOutsideTheDeveloperGroup()
    {
        string index = Index(("ManifestsApple", "Manifests/a.plist", Day), ("ManifestsApple", "../b.plist", Day), ("ManifestsApple", "/c.plist", Day),
            ("ManagedPreferencesDeveloper", "Manifests/d.plist", Day), ("Other", "Manifests/x/../e.plist", Day));

        // Only a.plist and x/../e.plist survive. "../b.plist" and "/c.plist" are dropped, and the
        // ManagedPreferencesDeveloper group is skipped entirely. "x/../e.plist" is kept because it
        // stays inside the folder.
        var items = GitHubManifestRepository.ProcessIndex(index)!;

        Assert.Equal(["Manifests/a.plist", "Manifests/x/../e.plist"], items.Select(item => item.Path).Order(StringComparer.Ordinal));
        Assert.All(items, item => Assert.Equal((Day, 1L), (item.Modified!.Value.ToUniversalTime(), item.Version!.Value)));
        // Text that is not a plist gives null, and so does a plist whose root is an array rather
        // than a dictionary.
        Assert.Null(GitHubManifestRepository.ProcessIndex("not a plist"));
        Assert.Null(GitHubManifestRepository.ProcessIndex(NSObject.Wrap(new object[] { "a" }).ToXmlPropertyList()));
    }

    [Theory]
    [InlineData(null, 0, true, true)]   // new
    [InlineData(0, 1, true, true)]      // newer
    [InlineData(0, 0, true, false)]     // unchanged
    [InlineData(1, 0, true, false)]     // older
    [InlineData(0, 0, false, true)]     // missing from the local originals
    public void ChangedIndexItemsAreNewNewerOrMissingLocally(int? earlierDays, int recentDays, bool local, bool changed)
    {
        string root = PFMSerializationTests.TempDirectory() + "/";
        var repository = new GitHubManifestRepository(new Uri(root), Address);
        // An empty file is enough, since only the file's presence in local-originals is used.
        if (local) Write(root + "local-originals/Manifests/a.plist", "");
        List<IndexItem> earlier = earlierDays is int days ? [Item("Manifests/a.plist", Day.AddDays(days))] : [];
        var recent = Item("Manifests/a.plist", Day.AddDays(recentDays));

        // An item counts as changed when it is new, newer than the earlier index, or missing from
        // the local originals.
        Assert.Equal(changed, repository.ChangedIndexItems([recent], earlier).Count == 1);
    }

    [Fact]
    public void EliminatedIndexItemPathsAreThoseOnlyInTheEarlierIndex()
    {
        // Only paths absent from the recent index count, whatever their dates. The duplicate b is
        // reported once, and c is reported despite its null date.
        List<IndexItem> earlier = [Item("a", Day), Item("b", Day), Item("b", Day), Item("c", null)], recent = [Item("a", Day.AddDays(1)), Item("d", Day)];

        Assert.Equal(["b", "c"], GitHubManifestRepository.EliminatedIndexItemPaths(recent, earlier));
    }
}
