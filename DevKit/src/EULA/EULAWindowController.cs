/*
 * Shows a license agreement, loaded as RTF from the entry assembly's resources, when the accepted
 * version stored in settings is lower than the one requested. One shared window is created once
 * and reused, because its Closing handler always cancels the close and at most hides the window.
 * Show sets AllowClose false before ShowDialog, so the window can only be dismissed through Agree.
 * Agree saves the tracking choice and the version. Disagree ends the process.
 */
using BetterDP;
using Sentry;
using System;
using System.IO;
using System.Media;
using System.Reflection;
using System.Text;
using System.Windows;
using ViewKit;

namespace DevKit.EULA
{
	public partial class EULAWindowController : RoundedWindow
	{
		/// <summary>
		/// Lazy creates the single window on first use of Shared; after that, every Show reuses it.
		/// </summary>
		static readonly Lazy<EULAWindowController> Instance = new Lazy<EULAWindowController> (() => new EULAWindowController());
		public static EULAWindowController Shared => Instance.Value;
		public static void Reset ()
		{
			Settings.MigrateIfNeeded ();
			try {
				// Resetting to 0 makes the next ShowIfNeeded with any positive version show the
				// agreement again. Save failures are ignored.
				DevKit.Properties.Settings.Default.DevKitEULAVersion = 0;
				DevKit.Properties.Settings.Default.Save ();
			} catch {}
		}

		public bool AllowClose { get; set; }
		public int Version { get; set; }

		EULAWindowController ()
		{
			this.InitializeProperties ();
			InitializeComponent ();
			AppName = Assembly.GetEntryAssembly ()?.Name () ?? "";
			Icon = DevKit.Imaging.Icon.RunningExecutableIconAsImageSource ();
			// True until Show runs, so closing the window before any agreement is shown just hides
			// it.
			AllowClose = true;
			// Starts from the stored setting; the checkbox edits this copy, and only Agree writes
			// it back.
			AllowTracking = DevKit.Properties.Settings.Default.DevKitAllowTracking;
			AnalyticsInfo = L10N.Localize ("Analytics_Info", "appName", System.Reflection.Assembly.GetEntryAssembly ()?.Name () ?? "cydaTra");
			EULAInfo = L10N.Localize ("EULA_Info", "appName", System.Reflection.Assembly.GetEntryAssembly ()?.Name () ?? "cydaTra");
			Closing += (o, e) =>
			{
				if (AllowClose)
					Visibility = Visibility.Hidden;
				else
					SystemSounds.Exclamation.Play ();
				e.Cancel = true;
			};
		}

		[DP] public string AppName { get => Get<string> (); set => Set (value); }
		[DP] public string HelpURL { get => Get<string> (); set => Set (value); }
		[DP (DefaultValue = true)] public bool AllowTracking { get => Get<bool> (); set => Set (value); }
		[DP] public string AnalyticsInfo { get => Get<string> (); set => Set (value); }
		[DP] public string EULAInfo { get => Get<string> (); set => Set (value); }

		public static void ShowIfNeeded (int version)
		{
			Settings.MigrateIfNeeded ();
			// Does not conform to EULAs older than min version
			if (DevKit.Properties.Settings.Default.DevKitEULAVersion >= version)
				return;
			Shared.Show (version);
		}

		public void Show (int version)
		{
			Version = version;
			var assembly = Assembly.GetEntryAssembly ();
			// Every early return leaves the stored version unchanged, so the check runs again on
			// the next ShowIfNeeded.
			if (assembly == null)
				return;
			var resource = assembly.GetResource ("EULA", "rtf");
			if (resource == null)
				return;

			MemoryStream stream = null;
			try {
				// A string resource is encoded as UTF-8; a byte array is used as is. Any other
				// type leaves stream null and returns.
				switch (resource) {
				case string eulaString:
					stream = new MemoryStream (Encoding.UTF8.GetBytes (eulaString));
					break;
				case byte[] eulaBytes:
					stream = new MemoryStream (eulaBytes);
					break;
				}
			
				if (stream == null)
					return;
				_RTFBox.Selection.Load (stream, DataFormats.Rtf);
			} catch { return; }
			
			// Set only after the text has loaded, so a failed load never leaves a window that
			// cannot be closed.
			AllowClose = false;
			ShowDialog ();
		}

		void Agree (object sender, RoutedEventArgs e)
		{
			DevKit.Properties.Settings.Default.DevKitAllowTracking = AllowTracking;
			DevKit.Properties.Settings.Default.DevKitEULAVersion = Version;
			// Must be set before Close so the Closing handler hides the window instead of beeping.
			AllowClose = true;
			try { DevKit.Properties.Settings.Default.Save (); } catch { }
			Close ();
		}

		void Disagree (object sender, RoutedEventArgs e)
		{
			// Exits with code 0 at once; nothing is saved, so the agreement is shown again on the
			// next run.
			Environment.Exit (0);
		}
	}
}
