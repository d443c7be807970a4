/*
 * Loads a manifest bundle from the given path and returns the manifest dictionary it yields, with
 * no further conversion.
 */
using Claunia.PropertyList;

using NORSANEX.Manifests.Builders;

using NORSANEX.Manifests.ManifestBundle;

namespace NORSANEX.Manifests
{
    public class ManifestBundleToProfileCreatorConverter
    {
        public static NSDictionary Convert(string path)
        {
            var bundle = new Bundle(path);
            return bundle.GetManifest();
        }
    }
}
