/*
 * Provides the NetSparkle updater's user interface. Its own windows replace the library's for
 * download progress and for available updates. Both are built on the application's UI thread,
 * whatever thread the updater calls from. The library's WPF factory handles everything else. Calls
 * that show a message are wrapped in BeforeAlert and AfterAlert, so the host can react around each
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NetSparkleUpdater;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.UI.WPF;

namespace DevKit.Updates
{
    public class UIFactory : IUIFactory
    {
        public ImageSource Icon { get; set; }
        public string ApplicationNameOverride { get; set; }

        /// <summary>
        /// The library's stock WPF factory, built with the same icon. Every member not overridden
        /// below forwards to it.
        /// </summary>
        private IUIFactory DefaultFactory { get; set; }

        public delegate void BeforeAlertCallback();
        public delegate void AfterAlertCallback();

        public event BeforeAlertCallback BeforeAlert;
        public event AfterAlertCallback AfterAlert;

        /// <summary>
        /// The icon goes both to the wrapped factory and to the two custom windows. The name
        /// override is used only by the custom windows.
        /// </summary>
        public UIFactory(ImageSource icon, string applicationNameOverride)
        {
            DefaultFactory = new NetSparkleUpdater.UI.WPF.UIFactory(icon);
            this.Icon = icon;
            this.ApplicationNameOverride = applicationNameOverride;
        }

        /// <summary>
        /// The interface is implemented explicitly, so these members can be reached only through an
        /// IUIFactory reference. These settings apply to the wrapped factory only.
        /// </summary>
        bool IUIFactory.HideReleaseNotes { get => DefaultFactory.HideReleaseNotes; set => DefaultFactory.HideReleaseNotes = value; }
        bool IUIFactory.HideSkipButton { get => DefaultFactory.HideSkipButton; set => DefaultFactory.HideSkipButton = value; }
        bool IUIFactory.HideRemindMeLaterButton { get => DefaultFactory.HideRemindMeLaterButton; set => DefaultFactory.HideRemindMeLaterButton = value; }
        string IUIFactory.ReleaseNotesHTMLTemplate { get => DefaultFactory.ReleaseNotesHTMLTemplate; set => DefaultFactory.ReleaseNotesHTMLTemplate = value; }
        string IUIFactory.AdditionalReleaseNotesHeaderHTML { get => DefaultFactory.AdditionalReleaseNotesHeaderHTML; set => DefaultFactory.AdditionalReleaseNotesHeaderHTML = value; }

        bool IUIFactory.CanShowToastMessages(SparkleUpdater sparkle)
        {
            return DefaultFactory.CanShowToastMessages(sparkle);
        }

        IDownloadProgress IUIFactory.CreateProgressWindow(SparkleUpdater sparkle, AppCastItem item)
        {
            // Dispatcher.Invoke blocks until the window is constructed, so the updater gets a
            // ready instance even from a background thread.
            return Application.Current.Dispatcher.Invoke<IDownloadProgress>(() => new UpdateDownloadProgressWindow(item, Icon, ApplicationNameOverride));
        }

        IUpdateAvailable IUIFactory.CreateUpdateAvailableWindow(SparkleUpdater sparkle, List<AppCastItem> updates, bool isUpdateAlreadyDownloaded)
        {
            // Copies the update list into an array, so later changes to the list do not reach the
            // window.
            return Application.Current.Dispatcher.Invoke<IUpdateAvailable>(() => new UpdateAvailableWindow(updates.ToArray(), Icon, ApplicationNameOverride));
        }

        void IUIFactory.Init(SparkleUpdater sparkle)
        {
            DefaultFactory.Init(sparkle);
        }

        void IUIFactory.ShowCannotDownloadAppcast(SparkleUpdater sparkle, string appcastUrl)
        {
            // AfterAlert is raised only if the wrapped call returns normally; an exception there
            // skips it.
            BeforeAlert?.Invoke();
            DefaultFactory.ShowCannotDownloadAppcast(sparkle, appcastUrl);
            AfterAlert?.Invoke();
        }

        ICheckingForUpdates IUIFactory.ShowCheckingForUpdates(SparkleUpdater sparkle)
        {
            // No before and after events here, because this returns a progress object rather than
            // showing a message.
            return DefaultFactory.ShowCheckingForUpdates(sparkle);
        }

        void IUIFactory.ShowDownloadErrorMessage(SparkleUpdater sparkle, string message, string appcastUrl)
        {
            BeforeAlert?.Invoke();
            DefaultFactory.ShowDownloadErrorMessage(sparkle, message, appcastUrl);
            AfterAlert?.Invoke();
        }

        void IUIFactory.ShowToast(SparkleUpdater sparkle, List<AppCastItem> updates, Action<List<AppCastItem>> clickHandler)
        {
            DefaultFactory.ShowToast(sparkle, updates, clickHandler);
        }

        void IUIFactory.ShowUnknownInstallerFormatMessage(SparkleUpdater sparkle, string downloadFileName)
        {
            BeforeAlert?.Invoke();
            DefaultFactory.ShowUnknownInstallerFormatMessage(sparkle, downloadFileName);
            AfterAlert?.Invoke();
        }

        void IUIFactory.ShowVersionIsSkippedByUserRequest(SparkleUpdater sparkle)
        {
            BeforeAlert?.Invoke();
            DefaultFactory.ShowVersionIsSkippedByUserRequest(sparkle);
            AfterAlert?.Invoke();
        }

        void IUIFactory.ShowVersionIsUpToDate(SparkleUpdater sparkle)
        {
            BeforeAlert?.Invoke();
            DefaultFactory.ShowVersionIsUpToDate(sparkle);
            AfterAlert?.Invoke();
        }

        void IUIFactory.Shutdown(SparkleUpdater sparkle)
        {
            DefaultFactory.Shutdown(sparkle);
        }
    }
}
