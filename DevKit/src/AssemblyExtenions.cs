using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace DevKit
{
    public static class AssemblyExtenions
    {
        public static string Name(this Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            return assembly.GetName()?.Name;
        }

        public static string Copyright(this Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            var location = assembly.Location;
            // FileVersionInfo reads the version resource from a file path, so a null Location
            // yields null instead of a lookup.
            return location == null ? null : FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
        }

        public static string VersionString(this Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            var name = assembly.GetName();
            var version = name?.Version;
            if (version != null)
            {
                return version.Revision == 0 ? $"{version.Major}.{version.Minor}.{version.Build}" : $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
            }

            var location = assembly.Location;
            if (location == null)
            {
                return null;
            }

            // Reached only when the assembly name carries no Version; the file's ProductVersion
            // string is returned as written in the file.
            var info = FileVersionInfo.GetVersionInfo(location);
            return info?.ProductVersion;
        }

        /// <summary>
        /// Returns the first match in a fixed order: the embedded key, then the embedded key with
        /// extension, then a file in the subfolder named after the assembly, then the assembly
        /// folder itself, then its Resources subfolder. A null assembly, key, name or location
        /// gives null.
        /// </summary>
        public static object GetResource(this Assembly assembly, string key, string ext = "")
        {
            try
            {
                if (assembly == null || key == null)
                {
                    return null;
                }

                var name = assembly.GetName();
                if (name == null)
                {
                    return null;
                }

                var path = assembly.Location;
                if (path == null)
                {
                    return null;
                }

                // Builds the file-style name, so key "logo" with ext "png" gives "logo.png"; with
                // a null or empty ext it is just the key.
                var extName = key + (ext != null && ext.Length > 0 ? "." + ext : "");
                try
                {
                    // Every leading part of a namespace is a root to probe, so "App.Views" probes
                    // "App.Properties.Resources" and "App.Views.Properties.Resources", each once.
                    var namespaces = assembly.GetTypes().SelectMany(t =>
                    {
                        var parts = (t.Namespace ?? "").Split('.');
                        return Enumerable.Range(1, parts.Length).Select(n => string.Join(".", parts, 0, n));
                    }).Distinct();
                    foreach (var ns in namespaces)
                    {
                        try
                        {
                            // ResourceManager.GetObject throws for a missing resource set, and the
                            // inner catch swallows that so the next namespace is tried.
                            var resourceManager = new ResourceManager(ns + ".Properties.Resources", assembly);
                            var byKey = resourceManager.GetObject(key);
                            if (byKey != null)
                            {
                                return byKey;
                            }

                            var byExtName = resourceManager.GetObject(extName);
                            if (byExtName != null)
                            {
                                return byExtName;
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                // A key found in no resource set, or a GetTypes failure, leads here to the search
                // on disk.
                var folder = Path.GetDirectoryName(path);
                if (folder == null)
                {
                    return null;
                }

                string file;
                var appName = name.Name;
                if (appName != null)
                {
                    file = Path.Combine(Path.Combine(folder, appName), extName);
                    if (File.Exists(file))
                    {
                        // Files come back as byte arrays, unlike embedded resources, which come
                        // back as whatever object the resource set stores.
                        return File.ReadAllBytes(file);
                    }
                }

                file = Path.Combine(folder, extName);
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }

                file = Path.Combine(Path.Combine(folder, "Resources"), extName);
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return null;
        }
    }
}
