/*
 * Holds original manifests keyed by Uri, one manifest dictionary and an optional category.
 */
namespace NORSANEX.Manifests
{
	class StandardizationItem
	{
		public Dictionary<Uri, Dictionary<string, object>>? OriginalManifests;
		public Dictionary<string, object>? ManifestToStandardize;
		public GlobalConstants.ManifestCategory? Category;
	}
}
