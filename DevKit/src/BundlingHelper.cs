using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DevKit
{
    public static class BundlingHelper
    {
        private static readonly string CydaTraExecutableName = "cydaTra.exe";

        /// <summary>
        /// True when an cydaTra.exe sits in the same folder as the entry executable, unless the
        /// running program is cydaTra itself.
        /// </summary>
        public static bool IsBundledWithCydaTra()
        {
            var codebase = Assembly.GetEntryAssembly()?.GetName().CodeBase;
            if (codebase == null) return false;

            var entryUri = new Uri(codebase);
            if (entryUri.Segments.Count() <= 0) return false;

            // The last URI segment is the entry assembly's file name: on .NET, cydaTra.dll beside
            // the cydaTra.exe host, so the names are compared without their extensions.
            var hostName = entryUri.Segments[entryUri.Segments.Count() - 1];
            if (Path.GetFileNameWithoutExtension(hostName) == Path.GetFileNameWithoutExtension(CydaTraExecutableName)) return false;

            // Resolving relative to the entry URI replaces its last segment, giving a sibling
            // path.
            var cydaTraUri = new Uri(entryUri, CydaTraExecutableName);
            return File.Exists(cydaTraUri.LocalPath);
        }
    }
}
