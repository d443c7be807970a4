/*
 * Single shared dialog that lets a user send a caught exception to Sentry, with optional feedback
 * text. Show stores the event's exception and brings the window up. Send captures a cloned copy,
 * attaches any feedback to the returned event id, and closes after a short delay; Cancel clears
 * the state. Closing is turned into hiding, so the one lazily created instance is reused for each
 * report and its properties carry over between showings.
 */
using BetterDP;
using Sentry;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using ViewKit;

namespace DevKit
{
    public class CrashReportWindowController: RoundedWindow, IComponentConnector
    {
        private bool _contentLoaded;

        public static CrashReportWindowController Shared => Instance.Value;

        /// <summary>
        /// Lazy builds the window on the first read of Shared, and by default only once even when
        /// several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<CrashReportWindowController> Instance = new Lazy<CrashReportWindowController>(() => new CrashReportWindowController());

        private CrashReportWindowController()
        {
            this.InitializeProperties();
            InitializeComponent();
            // Cancelling the close keeps the window alive; without this the shared instance would
            // be closed and could not be shown again.
            Closing += (sender, e) => 
            {
                e.Cancel = true;
                Visibility = System.Windows.Visibility.Hidden;
            };

            // Falls back to the window's own Icon when the running executable's icon can't be
            // read.
            AppIcon = DevKit.Imaging.Icon.RunningExecutableIconAsImageSource() ?? Icon;
        }

        public void Show(SentryEvent @event)
        {
            Exception = @event.Exception;
            Show();
            Focus();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            // With Exception cleared, a later Send without a new Show only beeps.
            Exception = null;
            Sending = false;
            Close();
        }

        private void Send(object sender, RoutedEventArgs e)
        {
            var exception = Exception;
            // With nothing to send, the user hears a system beep and the window stays open.
            if (exception == null)
            {
                try
                {
                    System.Media.SystemSounds.Beep.Play();
                }
                catch
                {
                    // ignored
                }
                return;
            }
            // Sending stays true through the close delay; only Cancel sets it back to false.
            Sending = true;
            try
            {
                SentryId id;
                // The clone is sent when cloning works and then replaces Exception; when cloning
                // fails, the original is sent.
                var clone = CloneException(exception);
                if (clone != null)
                {
                    id = SentrySdk.CaptureException(clone);
                    Exception = clone;
                }
                else
                {
                    id = SentrySdk.CaptureException(exception);
                }

                // An empty id means the event was not captured, so feedback, which needs an event
                // id, is skipped; the window still closes below.
                if (id != SentryId.Empty && Feedback is string feedback && feedback.Length > 0)
                {
                    SentrySdk.CaptureFeedback(new SentryFeedback(feedback, associatedEventId: id));
                }
            }
            catch
            {
                // ignored
            }
            // The window hides 500 ms after sending, whether the capture worked or threw, because
            // the Closing handler turns Close into hiding.
            var timer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            timer.Tick += (o, args) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
        }

        /// <summary>
        /// Round-trips the exception through BinaryFormatter to get a separate copy; an exception
        /// that cannot be serialized, or any other failure, gives null.
        /// </summary>
        private Exception CloneException(Exception e)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    try
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(memoryStream, e);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        return formatter.Deserialize(memoryStream) as Exception;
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
            return null;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        [DP]
        public ImageSource AppIcon
        {
            get => this.Get<ImageSource>();
            set => this.Set(value);
        }

        [DP]
        public bool Sending
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        [DP]
        public string Feedback
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        [DP]
        public string UUID
        {
            get => this.Get<string>();
            set => this.Set(value);
        }

        [DP]
        public Exception Exception
        {
            get => this.Get<Exception>();
            set => this.Set(value);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "10.0.10.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/DevKit;component/sentry/crashreportwindowcontroller.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "10.0.10.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "10.0.10.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Connection 1 wires the Cancel button and connection 2 the Send button; any other id
            // marks the content as loaded.
            switch (connectionId)
            {
                case 1:
                    ((ViewKit.Button)target).Click += new RoutedEventHandler(Cancel);
                    return;
                case 2:
                    ((ViewKit.Button)target).Click += new RoutedEventHandler(Send);
                    return;
                default:
                    _contentLoaded = true;
                    return;
            }
        }
    }
}
