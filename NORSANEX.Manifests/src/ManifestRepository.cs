/*
 * Base for repositories that expose already standardized manifest files. Subclasses supply the
 * directory and the readiness rule, while the shared methods list every property-list file beneath
 * that directory and parse them into dictionaries keyed by file URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Claunia.PropertyList;

namespace NORSANEX.Manifests
{
    // for simple repositories with trivial structure which are passive, meaning that updates don't need to be checked

    public abstract class ManifestRepository
    {
        public abstract Uri StandardizedManifestsDirectory { get; }
        public abstract bool IsReady { get; }

        /// <summary>
        /// Searches recursively; any error, such as a missing directory, yields an empty list
        /// instead of an exception.
        /// </summary>
        public virtual List<Uri> EnumerateStandardizedManifests()
        {
            List<Uri> manifestUris = new List<Uri>();

            try
            {
                IEnumerable<string> manifestPaths = Directory.EnumerateFiles(StandardizedManifestsDirectory.LocalPath, "*." + GlobalConstants.PlistFileExtension, System.IO.SearchOption.AllDirectories);
                manifestUris.AddRange(manifestPaths.Select(URL => new Uri(URL)));
            }
            catch { }

            return manifestUris;
        }

        /// <summary>
        /// Skips missing files, unparsable files and property lists whose root is not a dictionary,
        /// so the result may hold fewer entries than were requested.
        /// </summary>
        public virtual Dictionary<Uri, Dictionary<string, object>> LoadManifests(List<Uri> manifestUris)
        {
            Dictionary<Uri, Dictionary<string, object>> propertyLists = new Dictionary<Uri, Dictionary<string, object>>();

            foreach (Uri uri in manifestUris)
            {
                if (!File.Exists(uri.LocalPath)) { continue; }

                object propertyList = null;
                try
                {
                    propertyList = PropertyListParser.Parse(uri.LocalPath);
                }
                catch
                {
                    continue;
                }

                if (propertyList is NSDictionary parsedPropertyList)
                {
                    propertyLists[uri] = parsedPropertyList.ToDictionary();
                }
            }

            return propertyLists;
        }
    }
}
