/*
 * Window that shows a crash message and stack trace as bindable properties, plus a button that
 * closes it. Its layout is loaded from a XAML resource and its icon comes from an embedded alert
 * bitmap.
 */
using BetterDP;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ViewKit;

namespace DevKit
{
    public class CrashInfoWindowController : RoundedWindow, IComponentConnector
    {
        private bool _contentLoaded;

        public CrashInfoWindowController()
        {
            this.InitializeProperties();
            InitializeComponent();
            Icon = Properties.Resources.AlertError.ToImageSource();
        }

        /// <summary>
        /// Click handler hooked up in Connect; it calls the parameterless Window.Close.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        [DP]
        public string Message
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        [DP]
        public string StackTrace
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        /// <summary>
        /// Loads the XAML into this window; _contentLoaded makes any second call return at once.
        /// </summary>
        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "10.0.10.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocater = new Uri("/DevKit;component/sentry/crashinfowindowcontroller.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "10.0.10.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Connection 1 is the only element with a handler, and its Click is wired to Close;
            // any other id marks the content as loaded.
            if (connectionId == 1)
            {
                ((ViewKit.Button)target).Click += new RoutedEventHandler(Close);
                return;
            }
            this._contentLoaded = true;
        }
    }
}
