/*
 * Sets up Sentry error reporting for a WPF application and sends unhandled exceptions through its
 * own handling. Setup resolves a user ID, passes it to the crash and about window controllers, and
 * calls StartSentry, which configures the SDK and reloads what a previous crash left behind. Track
 * keeps a bounded queue of breadcrumbs. When an unhandled exception fits no known category, the
 * exception and that queue are written to temp files and a crash window is shown. On the next
 * start those files are read back and deleted. The breadcrumbs are replayed when the next event is
 * sent, and the exception is captured one second later.
 */
using Sentry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using DevKit.About;

namespace DevKit
{
    public class SentryIntegration
    {
        /// <summary>
        /// Single shared instance, created on first access; the private constructor keeps other
        /// code from making more.
        /// </summary>
        public static SentryIntegration Shared => Instance.Value;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// touch Shared at the same moment.
        /// </summary>
        private static readonly Lazy<SentryIntegration> Instance = new Lazy<SentryIntegration>(() => { return new SentryIntegration(); });

        public enum TrackingOptions
        {
            Disallowed,
            Allowed
        }

        private TrackingOptions TrackingModeValue;

        public TrackingOptions TrackingMode
        {
            get
            {
                return TrackingModeValue;
            }

            internal set
            {
                TrackingModeValue = value;
            }
        }

        /// <summary>
        /// Updates the in-memory mode and the persisted setting together. If saving fails, the
        /// error is swallowed, so the change lasts for this session only. Session tracking in the
        /// SDK is read only inside StartSentry, so it changes only the next time Setup runs.
        /// </summary>
        public void SetTrackingEnabled(bool enabled)
        {
            TrackingMode = enabled ? TrackingOptions.Allowed : TrackingOptions.Disallowed;
            DevKit.Properties.Settings.Default.DevKitAllowTracking = enabled;
            try
            {
                DevKit.Properties.Settings.Default.Save();
            }
            catch (Exception)
            {

            }
        }

        public delegate void CrashHandler(Exception e);
        public event CrashHandler OnCrash;

        /// <summary>
        /// Only computes the tracking mode and the two temp file paths. The SDK is not started
        /// until Setup is called.
        /// </summary>
        private SentryIntegration()
        {
            try
            {
                TrackingModeValue = DevKit.Properties.Settings.Default.DevKitAllowTracking ? TrackingOptions.Allowed : TrackingOptions.Disallowed;
            }
            catch (Exception)
            {
                // If the settings store cannot be read, tracking falls back to Disallowed.
                TrackingMode = TrackingOptions.Disallowed;
            }

            string tempPath = null;
            string assemblyName = null;
            string assemblyVersion = null;
            try
            {
                tempPath = System.IO.Path.GetTempPath();
            }
            catch (Exception)
            {

            }

            try
            {
                assemblyName = Assembly.GetEntryAssembly()?.Name();
            }
            catch (Exception)
            {

            }

            try
            {
                assemblyVersion = Assembly.GetEntryAssembly()?.VersionString();
            }
            catch (Exception)
            {

            }

            // Paths get less specific as parts are missing. With tempPath ending in a separator,
            // name App and version 1.2, the result is App-1.2-Exception.bin in the temp folder.
            // Because the version is part of the name, files left by another version are not
            // picked up. With no temp path both fields stay null, and saving and loading are
            // skipped.
            if (tempPath != null && assemblyName != null && assemblyVersion != null)
            {
                ExceptionFile = tempPath + assemblyName + "-" + assemblyVersion + "-Exception.bin";
                EventsFile = tempPath + assemblyName + "-" + assemblyVersion + "-Events.bin";
            }
            else if (tempPath != null && assemblyName != null)
            {
                ExceptionFile = tempPath + assemblyName + "-Exception.bin";
                EventsFile = tempPath + assemblyName + "-Events.bin";
            }
            else if (tempPath != null)
            {
                ExceptionFile = tempPath + "Exception.bin";
                EventsFile = tempPath + "Events.bin";
            }
        }

        private string SentryDSN;
        private string SentryUserID;

        private string ExceptionFile;
        private string EventsFile;

        /// <summary>
        /// Stays 0 until StartSentry copies the SDK's limit into it, so Track records nothing
        /// before Setup.
        /// </summary>
        private int MaxBreadcrumbs;

        /// <summary>
        /// Passes no ID, so the stored user ID is used, or a new one is generated and stored.
        /// </summary>
        public void Setup(string dsn)
        {
            Setup(null, dsn);
        }

        public void Setup(string uuid, string dsn)
        {
            // Runs before the settings are read below, so the DevKit values come from a migrated
            // store.
            Settings.MigrateIfNeeded();

            // Each call adds another handler, so Setup is meant to run once. The cast yields null
            // when the thrown object is not an Exception, and UnhandledException ignores that
            // case.
            AppDomain.CurrentDomain.UnhandledException += (o, e) => UnhandledException(e.ExceptionObject as Exception, "Unhandled Exception");

            // The ID comes from the first of these that is available: the uuid argument, a
            // non-empty stored ID, or a new GUID. A GUID that fails to save is still returned, but
            // a different one will be generated on the next launch.
            string userID = new Func<string>(() =>
            {
                if (uuid != null)
                {
                    return uuid;
                }

                string userUUID = DevKit.Properties.Settings.Default.DevKitUUID;
                if (userUUID != null && userUUID.Length > 0)
                {
                    return userUUID;
                }

                DevKit.Properties.Settings.Default.DevKitUUID = Guid.NewGuid().ToString();
                try
                {
                    DevKit.Properties.Settings.Default.Save();
                }
                catch (Exception)
                {

                }

                return DevKit.Properties.Settings.Default.DevKitUUID;

            })();

            // Both windows get the same ID that is set on outgoing events.
            CrashReportWindowController.Shared.UUID = userID;
            AboutWindowController.Shared.UUID = userID;

            // Re-reads the setting so that AutoSessionTracking in StartSentry matches the stored
            // choice.
            TrackingMode = DevKit.Properties.Settings.Default.DevKitAllowTracking ? TrackingOptions.Allowed : TrackingOptions.Disallowed;
            SentryDSN = dsn;
            SentryUserID = userID;
            StartSentry(userID, dsn);
        }

        /// <summary>
        /// FIFO of recent Track calls, capped at MaxBreadcrumbs and written to EventsFile when a
        /// crash is handled.
        /// </summary>
        private ConcurrentQueue<BreadcrumbInfo> Breadcrumbs { get; set; } = new ConcurrentQueue<BreadcrumbInfo>();

        /// <summary>
        /// Breadcrumbs loaded from the previous run's EventsFile. They are consumed by the first
        /// event that passes through BeforeSend.
        /// </summary>
        private List<BreadcrumbInfo> PreviousBreadcrumbs { get; set; }

        /// <summary>
        /// Any exception here is swallowed, so tracking can never break the caller.
        /// </summary>
        public void Track(string @event, Dictionary<string, string> properties)
        {
            try
            {
                if (MaxBreadcrumbs <= 0)
                    return;

                // Makes room before adding. With a limit of 100 and 100 queued, 100 - 100 + 1 = 1
                // > 0, so one item is dropped and the count stays at 100.
                if (Breadcrumbs.Count - MaxBreadcrumbs + 1 > 0)
                {
                    Breadcrumbs.TryDequeue(out _);
                }
                Breadcrumbs.Enqueue(new BreadcrumbInfo(@event, properties));
            }
            catch (Exception)
            {
            }
        }

        #region Internal & private

        private void StartSentry(string uuid, string dsn)
        {
            // Everything after SetBeforeSend, including the loading of the previous run's files,
            // runs inside this options callback.
            SentrySdk.Init(o =>
            {
                o.Dsn = dsn;
                o.IsGlobalModeEnabled = true;
                o.TracesSampleRate = 1.0;
                o.ProfilesSampleRate = 1.0;
                o.AutoSessionTracking = TrackingMode == TrackingOptions.Allowed;
                // These two options stop the SDK from capturing these exceptions itself. AppDomain
                // crashes instead go through UnhandledException, which is registered in Setup.
                o.DisableAppDomainUnhandledExceptionCapture();
                o.DisableUnobservedTaskExceptionCapture();

                // Read before any change is made to the options, so Track caps its queue at the
                // SDK's default breadcrumb limit.
                MaxBreadcrumbs = o.MaxBreadcrumbs;

                // Every outgoing event passes through here. An event is sent only when the crash
                // report controller already holds an exception; otherwise it is handed to the
                // crash window and null is returned, which tells the SDK to drop it.
                o.SetBeforeSend((@event, hint) =>
                {
                    // Overrides the SDK's user ID with the resolved one, but only when the event
                    // already carries a user object.
                    if (uuid != null)
                    {
                        var user = @event.User;
                        if (user != null)
                        {
                            user.Id = uuid;
                        }
                    }

                    try
                    {
                        var previousBreadcrumbs = PreviousBreadcrumbs;
                        if (previousBreadcrumbs != null)
                        {
                            foreach (var breadcrumbInfo in previousBreadcrumbs)
                            {
                                if (breadcrumbInfo.Event.Length > 0)
                                {
                                    // Adds each old breadcrumb to the SDK scope rather than to
                                    // this event. Entries with an empty event name are skipped.
                                    SentrySdk.AddBreadcrumb(new Breadcrumb("", "", breadcrumbInfo.Properties, breadcrumbInfo.Event));

                                }
                            }
                        }
                    }
                    catch
                    {

                    }

                    // Cleared whether or not the replay succeeded, so old breadcrumbs are replayed
                    // at most once.
                    PreviousBreadcrumbs = null;

                    var e = CrashReportWindowController.Shared.Exception;
                    if (e != null)
                    {
                        // Native exceptions carry their own report text. Managed ones attach their
                        // stack trace instead and also get a custom fingerprint.
                        if (e is INativeException nativeException)
                        {
                            @event.AddBreadcrumb(new Breadcrumb(nativeException.NativeReport, "NativeReport", level: BreadcrumbLevel.Fatal));
                        }
                        else
                        {
                            @event.AddBreadcrumb(new Breadcrumb(e.StackTrace ?? "", "ManagedReport", level: BreadcrumbLevel.Fatal));

                            List<string> fingerprints = new List<string>();
                            var typeName = e.GetType().FullName;
                            if (typeName != null)
                            {
                                fingerprints.Add(typeName);
                            }
                            var stackTrace = e.StackTrace;
                            if (stackTrace != null)
                            {
                                // Splitting on \r and \n separately turns "at A\r\nat B" into "at
                                // A", "", "at B". The length check drops the empty piece, so the
                                // fingerprint is the type name plus two frames.
                                var lines = stackTrace.Split(new[] { '\r', '\n' });
                                foreach (var line in lines)
                                {
                                    if (line.Length > 0)
                                    {
                                        fingerprints.Add(line);
                                    }
                                }
                            }

                            // Events whose exception type and stack lines are identical share a
                            // fingerprint, so they are grouped as one issue.
                            @event.SetFingerprint(fingerprints);
                        }

                        return @event;
                    }

                    // BeginInvoke queues the window on the UI thread without blocking this
                    // callback, which may not run on that thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CrashReportWindowController.Shared.Show(@event);
                    }));
                    return null;
                });

                try
                {
                    var path = EventsFile;
                    if (path != null && path.Length > 0 && File.Exists(path))
                    {
                        using FileStream fileStream = new FileStream(path, FileMode.Open);
                        // Reads the file only if its owner SID is the current user. Otherwise the
                        // exception thrown here is swallowed by the outer catch, and the file is
                        // left in place.
                        if (!IsOwnedByCurrentUser(fileStream))
                        {
                            fileStream.Dispose();
                            throw new UnauthorizedAccessException(path);
                        }
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        var previousBreadcrumbs = binaryFormatter.Deserialize(fileStream) as List<BreadcrumbInfo>;
                        if (previousBreadcrumbs != null)
                        {
                            // The stream is closed explicitly before the file is deleted, because
                            // the file cannot be deleted while it is still open. The later dispose
                            // from the using statement does nothing more.
                            fileStream.Dispose();
                            File.Delete(path);
                            PreviousBreadcrumbs = previousBreadcrumbs;
                        }
                        else
                        {
                            fileStream.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    var path = ExceptionFile;
                    if (path != null && path.Length > 0 && File.Exists(path))
                    {
                        using FileStream fileStream = new FileStream(path, FileMode.Open);
                        if (!IsOwnedByCurrentUser(fileStream))
                        {
                            fileStream.Dispose();
                            throw new UnauthorizedAccessException(path);
                        }

                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // The cast yields null for any other type. That file is then kept and is
                        // read again on every later start.
                        var exception = binaryFormatter.Deserialize(fileStream) as Exception;
                        if (exception != null)
                        {
                            fileStream.Dispose();
                            File.Delete(path);

                            // The capture is deferred to a later dispatcher tick, so it runs after
                            // this options callback and Init have returned. The timer belongs to
                            // the dispatcher of the thread that calls Setup.
                            DispatcherTimer timer = null;
                            timer = new DispatcherTimer
                            {
                                Interval = TimeSpan.FromSeconds(1)
                            };
                            timer.Tick += (s, e) =>
                            {
                                // Stopping on the first tick means the saved exception is captured
                                // once.
                                timer.Stop();
                                try
                                {
                                    SentrySdk.CaptureException(exception);
                                }
                                catch
                                {

                                }
                            };
                            timer.Start();
                        }
                        else
                        {
                            fileStream.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Passes for the current user's SID or the identity's owner SID. An owner that cannot be
        /// resolved counts as not owned.
        /// </summary>
        private static bool IsOwnedByCurrentUser(FileStream fileStream)
        {
            var owner = fileStream.GetAccessControl().GetOwner(typeof(SecurityIdentifier));
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return owner != null && (owner.Equals(identity.User) || owner.Equals(identity.Owner));
            }
        }

        /// <summary>
        /// Formats the exception and one level of inner exception, for example "\n\nDetails:\n-
        /// System.IO.IOException:\nmessage". Deeper inner exceptions are left out.
        /// </summary>
        private string GetExceptionDetails(Exception e)
        {
            string text = "\n\nDetails:\n- " + e.GetType()?.ToString() + ":\n" + e.Message;
            var innerException = e.InnerException;
            if (innerException != null)
            {
                text += "\n\n- Inner Exception - " + innerException.GetType()?.ToString() + ":\n" + innerException.Message;
            }
            return text;
        }

        /// <summary>
        /// Checks the exception and one inner level. Each is checked by type, by
        /// System.OutOfMemoryException text in its stack trace, or by a stack trace passing through
        /// the WPF composition SyncFlush frame.
        /// </summary>
        public bool IsOutOfMemoryException(Exception e)
        {
            if (e is OutOfMemoryException)
            {
                return true;
            }

            if (e.StackTrace?.Contains("System.OutOfMemoryException") ?? false)
            {
                return true;
            }

            if (e.StackTrace?.Contains("System.Windows.Media.Composition.DUCE.Channel.SyncFlush") ?? false)
            {
                return true;
            }

            if (e.InnerException is OutOfMemoryException)
            {
                return true;
            }

            if (e.InnerException != null)
            {
                if (e.InnerException.StackTrace?.Contains("System.OutOfMemoryException") ?? false)
                {
                    return true;
                }
            }

            if (e.InnerException != null)
            {
                if (e.InnerException.StackTrace?.Contains("System.Windows.Media.Composition.DUCE.Channel.SyncFlush") ?? false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the exception itself and its direct inner exception are examined.
        /// </summary>
        public bool IsAccessProblemException(Exception e)
        {
            if (e is UnauthorizedAccessException)
            {
                return true;
            }

            if (e.InnerException is UnauthorizedAccessException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches English message text, so localized systems may not match.
        /// </summary>
        public bool IsDiskSpaceException(Exception e)
        {
            // The null-conditional chain returns false when the Message or InnerException is null.
            if (e.Message?.Contains("There is not enough space on the disk.") ?? false)
            {
                return true;
            }

            if (e.InnerException?.Message?.Contains("There is not enough space on the disk.") ?? false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only a FileNotFoundException, on either of the first two levels, whose stack
        /// trace passes through the CallbackWrapper frame.
        /// </summary>
        public bool IsCorruptedDotNetException(Exception e)
        {
            if (e is FileNotFoundException)
            {
                if (e.StackTrace?.Contains("CulturePreservingExecutionContext.CallbackWrapper") ?? false)
                {
                    return true;
                }
            }

            if (e.InnerException is FileNotFoundException)
            {
                if (e.InnerException?.StackTrace?.Contains("CulturePreservingExecutionContext.CallbackWrapper") ?? false)
                {
                    return true;
                }
            }
            return false;
        }

        private void UnhandledException(Exception e, string source)
        {
            // Reached when the thrown object was not an Exception.
            if (e == null)
            {
                return;
            }

            // Invoke is synchronous. The crashing thread waits on the UI thread until the alert or
            // the crash window is closed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Subscribers are notified first, on the UI thread. If one of them throws, the
                    // outer catch ends all further handling, so no alert is shown.
                    OnCrash?.Invoke(e);

                    var exceptionDetails = GetExceptionDetails(e);
                    // The first matching category wins. The disk space and .NET cases exit the
                    // process. The memory and access cases only show their alert, and neither case
                    // writes the crash files.
                    if (IsOutOfMemoryException(e))
                    {
                        Alert.Box.Error("There is insufficient memory (RAM) to continue executing cydaTra.\n\nPlease restart your computer. If the issue persists, ensure that other applications are not using too much memory. You can also try quitting other applications or breaking down your current task into smaller batches.\n\nIf the issue persists and the problem seems to originate from cydaTra itself, please contact us at cydatra.com/contact or email us at support@cydatra.com." + exceptionDetails,
                            "Out Of Memory",
                            new List<string>() { "Close" });
                    }
                    else if (IsAccessProblemException(e))
                    {
                        Alert.Box.Error("An error occurred because cydaTra does not have the required permissions to access a file. Ensure that you whitelist cydaTra in your security solution or antivirus, and that the file listed in the error message is not read-only or protected." + exceptionDetails,
                            "Unauthorized Access",
                            new List<string>() { "Close" });
                    }
                    else if (IsDiskSpaceException(e))
                    {
                        Alert.Box.Error("An error occurred because there is not enough space on your computer hard drive.\n\n" + exceptionDetails,
                            "Not Enough Space On Disk",
                            new List<string>() { "Close" });
                        // Exits with code 0 right after the alert closes, so no crash files are
                        // written.
                        Environment.Exit(0);
                    }
                    else if (IsCorruptedDotNetException(e))
                    {
                        Alert.Box.Error("An error occurred because the .NET Framework is either not properly installed on your computer or is corrupted. Please reinstall .NET Framework from the following link and try again: https://dotnet.microsoft.com/en-us/download/dotnet-framework",
                            ".NET Installation Error",
                            new List<string>() { "Close" });
                        Environment.Exit(0);
                    }
                    else
                    {
                        // Save Exception file
                        try
                        {
                            // FileMode.Create overwrites any file from an earlier crash that was
                            // never reported.
                            var path = ExceptionFile;
                            if (path != null && path.Length > 0)
                            {
                                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                                {
                                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                                    binaryFormatter.Serialize(fileStream, e);
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // Save Breadcrumbs file
                        try
                        {
                            var path = EventsFile;
                            if (path != null && path.Length > 0)
                            {
                                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                                {
                                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                                    // Copies a snapshot of the concurrent queue into a List, which
                                    // is the type StartSentry expects when it reads the file back.
                                    binaryFormatter.Serialize(fileStream, new List<BreadcrumbInfo>(Breadcrumbs));
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // Modal, so the UI thread stays in this dialog until the user closes it.
                        var window = new DevKit.CrashInfoWindowController();
                        window.Title = source;
                        window.Message = (e.Message ?? "<null>") + exceptionDetails;
                        window.StackTrace = e.ToString();
                        window.ShowDialog();
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        #endregion
    }
}
