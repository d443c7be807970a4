using System;
using System.Reflection;
using BetterDP;
using ViewKit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevKit.Imaging;
using System.Text.RegularExpressions;
using DevKit.Properties;

namespace DevKit.About
{
    /// <summary>
    /// Interaction logic for AboutWindowController.xaml
    /// </summary>
    public partial class AboutWindowController : RoundedWindow
    {
        private AboutWindowController()
        {
            // Called before InitializeComponent, so the [DP] property setup comes before the XAML
            // is loaded.
            this.InitializeProperties();
            InitializeComponent();

            // WPF cannot show a window again once it has closed, so the close is cancelled and the
            // window hidden to keep the shared instance reusable.
            Closing += (o, e) =>
            {
                Visibility = Visibility.Hidden;
                e.Cancel = true;
            };

            // GetEntryAssembly can return null; then the assembly-derived properties stay at their
            // defaults.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                AppName = assembly.Name() ?? "cydaTra";
                AppIcon = DevKit.Imaging.Icon.RunningExecutableIconAsImageSource();
                Copyright = ProcessCopyright(assembly.Copyright() ?? "");
                Version = assembly.VersionString();
                
                if (Copyright == null || Copyright.Length == 0)
                {
                    // The fallback notice is built with the current year.
                    Copyright = "Copyright © " + DateTime.Now.Year + " PrivaZa SARL. All rights reserved.";
                }

                // The resource is captured by the button closure, and the acknowledgements window
                // is built on the first click, not here.
                var credits = assembly.GetResource("Acknowledgements", "rtf");
                if (credits != null)
                {
                    RightButtonTitle = L10N.Localize("Acknowledgements_Label");
                    RightButtonAction = () =>
                    {
                        // The window is created once; its Closing handler hides it, so later
                        // clicks reuse the same window.
                        if (AcknowledgementsWindowController == null)
                        {
                            AcknowledgementsWindowController = new AcknowledgementsWindowController(credits);
                            AcknowledgementsWindowController.Closing += (o, e) =>
                            {
                                e.Cancel = true;
                                AcknowledgementsWindowController.Visibility = Visibility.Hidden;
                            };
                        }
                        AcknowledgementsWindowController.Show();
                        AcknowledgementsWindowController.Focus();
                    };
                }
            }

            // This runs whether or not an entry assembly was found, so the title falls back to the
            // AppName default.
            Title = L10N.Localize("AboutApp(Finder)_Label", "appName", AppName ?? "");
            LeftButtonTitle = L10N.Localize("AboutPrivaZa_Label");
            LeftButtonAction = () => URL.Open("https://vendor.example/about?utm_medium=app");
            
            SwissMadeImage = DevKit.Properties.Resources.swiss_made.ToImageSource();
        }

        public static AboutWindowController Shared => Instance.Value;
        /// <summary>
        /// The window is built on first access to Shared, so that access has to happen on a thread
        /// that can create WPF windows.
        /// </summary>
        static readonly Lazy<AboutWindowController> Instance = new Lazy<AboutWindowController>(() => new AboutWindowController());
        
        AcknowledgementsWindowController AcknowledgementsWindowController { get; set; }

        [DP] public Action LeftButtonAction { get => Get<Action>(); private set => Set(value); }
        [DP] public Action RightButtonAction { get => Get<Action>(); private set => Set(value); }
        [DP(DefaultValue = "cydaTra")] public string AppName { get => Get<string>(); private set => Set(value); }
        [DP] public string Version { get => Get<string>(); private set => Set(value); }
        [DP] public string Copyright { get => Get<string>(); private set => Set(value); }
        [DP] public string LeftButtonTitle { get => Get<string>(); private set => Set(value); }
        [DP] public string RightButtonTitle { get => Get<string>(); private set => Set(value); }
        [DP] public ImageSource AppIcon { get => Get<ImageSource>(); set => Set(value); }
        [DP] public string UUID { get => Get<string>(); set => Set(value); }
        [DP] public ImageSource SwissMadeImage { get => Get<ImageSource>(); set => Set(value); }

        /// <summary>
        /// A range made of two four-digit years joined by a dash keeps its first year and gets the
        /// current year as its second. A single year is left as it is. If the regex throws, the
        /// input is returned unchanged.
        /// </summary>
        static string ProcessCopyright(string copyright)
        {
            try
            {
                var now = DateTime.Now.Year.ToString();
                Regex regex = new Regex("([0-9][0-9][0-9][0-9])-([0-9][0-9][0-9][0-9])", RegexOptions.IgnoreCase);
                return regex.Replace(copyright, "$1-" + now);
            }
            catch { }
            return copyright;
        }

        /// <summary>
        /// Focus after Show brings keyboard focus back when a hidden instance is shown again.
        /// </summary>
        public void Show()
        {
            base.Show();
            Focus();
        }

        private void LeftButton(object sender, RoutedEventArgs e)
        {
            // The null check covers actions that were never set.
            LeftButtonAction?.Invoke();
        }

        private void RightButton(object sender, RoutedEventArgs e)
        {
            // RightButtonAction is null when there is no acknowledgements resource, so a click
            // then does nothing.
            RightButtonAction?.Invoke();
        }
    }
}
