/*
 * Shows modal alert dialogs with an icon, a title, a message, up to four buttons and an optional
 * suppression checkbox. Every static Error, Warning, Info and Show overload ends in the
 * six-argument Show. That method fills in a default title and icon for the style, assigns the
 * button labels and blocks in RunModal until a button is clicked. The window cannot be closed any
 * other way: the Closing handler cancels the close unless EndModal has first set AllowClose and
 * recorded which button was pressed.
 */
using BetterDP;
using Sentry;
using System;
using System.Collections.Generic;
using System.Media;
using System.Windows;
using Prop = DevKit.Properties.Resources;
using ViewKit;
	
namespace DevKit.Alert
{
	public partial class Box : RoundedWindow {
		/// <summary>
		/// Overloads without buttons pass null for everything else, so the title falls back by
		/// style, the only button is the localized OK label and the dialog centers on the screen.
		/// </summary>
		public static void Error (string message) => Error (message, null, null, null);
		public static void Warning (string message) => Warning (message, null, null, null);
		public static void Info (string message) => Info (message, null, null, null);

		public static void Error (string message, string title) => Error (message, title, null, null);
		public static void Warning (string message, string title) => Warning (message, title, null, null);
		public static void Info (string message, string title) => Info (message, title, null, null);
		
		/// <summary>
		/// These void overloads still block until a button is clicked; they only discard the
		/// Response.
		/// </summary>
		public static void Error (string message, string title, Window owner) => Error (message, title, null, owner);
		public static void Warning (string message, string title, Window owner) => Warning (message, title, null, owner);
		public static void Info (string message, string title, Window owner) => Info (message, title, null, owner);

		public static Response Error (string message, string title, IEnumerable<string> buttons) => Error (message, title, buttons, null);
		public static Response Warning (string message, string title, IEnumerable<string> buttons) => Warning (message, title, buttons, null);
		public static Response Info (string message, string title, IEnumerable<string> buttons) => Info (message, title, buttons, null);

		public static Response Error (string message, string title, IEnumerable<string> buttons, Window owner) => Show (message, title, AlertStyle.Error, buttons, owner);
		public static Response Warning (string message, string title, IEnumerable<string> buttons, Window owner) => Show (message, title, AlertStyle.Warning, buttons, owner);
		public static Response Info (string message, string title, IEnumerable<string> buttons, Window owner) => Show (message, title, AlertStyle.Info, buttons, owner);

		/// <summary>
		/// The bool in the returned tuple is the suppression checkbox state, read after the dialog
		/// has closed.
		/// </summary>
		public static (Response, bool) Error (string message, string title, IEnumerable<string> buttons, Window owner, string suppressionButtonTitle) => Show (message, title, AlertStyle.Error, buttons, owner, suppressionButtonTitle);
		public static (Response, bool) Warning (string message, string title, IEnumerable<string> buttons, Window owner, string suppressionButtonTitle) => Show (message, title, AlertStyle.Warning, buttons, owner, suppressionButtonTitle);
		public static (Response, bool) Info (string message, string title, IEnumerable<string> buttons, Window owner, string suppressionButtonTitle) => Show (message, title, AlertStyle.Info, buttons, owner, suppressionButtonTitle);

		/// <summary>
		/// A null exception shows nothing. Otherwise the text is the full type name and the
		/// message, e.g. "System.InvalidOperationException: Sequence contains no elements".
		/// </summary>
		public static void Show (System.Exception e)
		{
			if (e == null) return;
			Error ($"{e.GetType().ToString()}: {e.Message}");
		}

		public static Response Show (string message, string title, AlertStyle style, IEnumerable<string> buttons)
		{
			return Show (message, title, style, buttons, owner: null, suppressionButtonTitle: null).Item1;
		}

		public static Response Show (string message, string title, AlertStyle style, IEnumerable<string> buttons, Window owner)
		{
			return Show (message, title, style, buttons, owner, suppressionButtonTitle: null).Item1;
		}

		public static (Response, bool) Show (string message, string title, AlertStyle style, IEnumerable<string> buttons, Window owner, string suppressionButtonTitle)
		{
			// A null or empty title is replaced: Error and Warning get their localized labels, and
			// Info uses Name() of the entry assembly, or "" when there is no entry assembly.
			if (title == null || title.Length == 0)
				if (style == AlertStyle.Error)
					title = L10N.Localize ("Error_Label");
				else if (style == AlertStyle.Warning)
					title = L10N.Localize ("Warning_Label");
				else
					title = System.Reflection.Assembly.GetEntryAssembly ()?.Name () ?? "";

			// The icon starts as the running executable's icon; only Error and Warning replace it
			// below, so Info keeps it.
			var controller = new Box { Message = message, Title = title, AlertStyle = style, Owner = owner, Icon = DevKit.Imaging.Icon.RunningExecutableIconAsImageSource (), SuppressionButtonTitle = suppressionButtonTitle };

			if (style == AlertStyle.Error)
				controller.Icon = Prop.AlertError.ToImageSource ();
			else if (style == AlertStyle.Warning)
				controller.Icon = Prop.AlertWarning.ToImageSource ();

			controller.WindowStartupLocation = owner != null ?  WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

			// Labels fill Button1 to Button4 in order. With five labels, the loop sets Button4 at
			// i == 3 and breaks, so the fifth is ignored. Null or empty labels after the first are
			// assigned as given.
			if (buttons != null)
			{
				var i = 0;
				foreach (var button in buttons)
				{
					if (i == 0) {
						controller.Button1 = button;
					}
					else if (i == 1) {
						controller.Button2 = button;
					}
					else if (i == 2)
					{
						controller.Button3 = button;
					}
					else if (i == 3)
					{
						controller.Button4 = button;
						break;
					}
					i++;
				}
			}

			// A missing or empty first label becomes the localized OK, so the dialog always has at
			// least one button that can close it.
			if (controller.Button1 == null || controller.Button1.Length == 0)
				controller.Button1 = L10N.Localize ("OK_UserReply");
			
			// ShowDialog blocks here until EndModal closes the window.
			var result = controller.RunModal ();
			return (result, controller.SuppressionButtonChecked);
		}

		Box ()
		{
			this.InitializeProperties ();
			InitializeComponent ();
			// Closing from the title bar or the keyboard lands here with AllowClose false, so the
			// window beeps and stays open; only EndModal sets AllowClose.
			Closing += (o, e) =>
			{
				if (AllowClose)
					return;
				SystemSounds.Exclamation.Play ();
				e.Cancel = true;
			};
		}

		/// <summary>
		/// Values give a button's position in the list passed to Show, not its meaning; callers
		/// match them against the order of their own labels.
		/// </summary>
		public enum Response { Button1, Button2, Button3, Button4 }

		Response RunModal ()
		{
			SystemSounds.Exclamation.Play ();
			ShowDialog ();
			// ModalResponse is set by EndModal. If the window somehow closed without a click, it
			// would hold the enum default, Button1.
			return ModalResponse;
		}

		/// <summary>
		/// The order matters: Close raises Closing synchronously, and the handler checks
		/// AllowClose, so the flag and the response must be set before Close.
		/// </summary>
		void EndModal (Response r)
		{
			ModalResponse = r;
			AllowClose = true;
			Close ();
		}

		void Button1Click (object sender, RoutedEventArgs e) { EndModal (Response.Button1); }
		void Button2Click (object sender, RoutedEventArgs e) { EndModal (Response.Button2); }
		void Button3Click (object sender, RoutedEventArgs e) { EndModal (Response.Button3); }
		void Button4Click (object sender, RoutedEventArgs e) { EndModal (Response.Button4); }

		Response ModalResponse { get; set; }
		bool AllowClose { get; set; }
		public Action<Response> Completion { get; set; }

		[DP] public string Message
		{
			get => Get<string> ();
			set => Set (value);
		}

		[DP] public AlertStyle AlertStyle
		{
			get => Get<AlertStyle> ();
			set => Set (value);
		}

		[DP] public string Button1
		{
			get => Get<string> ();
			set => Set (value);
		}

		[DP] public string Button2
		{
			get => Get<string> ();
			set => Set (value);
		}

		[DP] public string Button3
		{
			get => Get<string> ();
			set => Set (value);
		}

		[DP] public string Button4
		{
			get => Get<string> ();
			set => Set (value);
		}

		[DP] public string SuppressionButtonTitle
		{
			get => Get<string> ();
			set => Set (value);
		}

		/// <summary>
		/// Show reads this after RunModal returns, so its value is whatever the checkbox held when
		/// the dialog closed.
		/// </summary>
		[DP] public bool SuppressionButtonChecked
		{
			get => Get<bool> ();
			set => Set (value);
		}
	}
}
