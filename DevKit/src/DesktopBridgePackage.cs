/*
 * Works out how the running app is updated from the OS version and the app's package identity,
 * then caches the answer for the process.
 */
using System;
using Windows.ApplicationModel;

namespace DevKit
{
    public class DesktopBridgePackage
    {
        public enum UpdateMethods
        {
            Unknown = 0,
            Direct = 1,
            MicrosoftStore = 2,
        }

        /// <summary>
        /// Null until UpdateMethod is first read; after that, each read returns the stored value
        /// without querying the package again.
        /// </summary>
        private static UpdateMethods? CachedUpdateMethod;
        public static UpdateMethods UpdateMethod
        {
            get
            {
                if (CachedUpdateMethod.HasValue)
                    return CachedUpdateMethod.GetValueOrDefault();

                var updateMethod = GetCurrentUpdateMethod();
                CachedUpdateMethod = updateMethod;
                return updateMethod;
            }
        }

        private static UpdateMethods GetCurrentUpdateMethod()
        {
            var version = Environment.OSVersion.Version;
            // Builds before 10.0.14393 count as direct installs without touching the Package API;
            // for example, 6.1.7601 compares lower and gives Direct.
            if (version.CompareTo(new Version(10, 0, 14393)) < 0)
            {
                return UpdateMethods.Direct;
            }

            return GetCurrentUpdateMethodInternal();
        }

        private static UpdateMethods GetCurrentUpdateMethodInternal()
        {
            Package currentPackage = null;
            try
            {
                // Package.Current throws when the process has no package identity, and that case
                // counts as a direct install.
                currentPackage = Package.Current;
            }
            catch
            {
                return UpdateMethods.Direct;
            }

            if (currentPackage == null)
            {
                return UpdateMethods.Direct;
            }

            if (currentPackage.SignatureKind == PackageSignatureKind.Store)
            {
                return UpdateMethods.MicrosoftStore;
            }

            // A packaged app whose signature is not from the Store gives Unknown, not Direct.
            return UpdateMethods.Unknown;
        }
    }
}
