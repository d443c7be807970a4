/*
 * Shows acknowledgement text in a rich text box, taking the RTF either as a string, which is
 * encoded to UTF-8, or as raw bytes.
 */
using BetterDP;
using System;
using System.Windows;
using ViewKit;
using System.IO;
using System.Windows.Controls;
using System.Text;

namespace DevKit.About
{
    /// <summary>
    /// Interaction logic for AcknowledgementsWindowController.xaml
    /// </summary>
    public partial class AcknowledgementsWindowController : RoundedWindow
    {
        public AcknowledgementsWindowController(Object rtf)
        {
            this.InitializeProperties();
            InitializeComponent();

            Title = L10N.Localize("Acknowledgements_Label");

            // Any other argument type leaves the stream null, and the box stays empty.
            MemoryStream stream = null;
            if (rtf is string)
                stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf as string));
            else if (rtf is byte[])
                stream = new MemoryStream(rtf as byte[]);

            // Load errors from malformed RTF are swallowed, leaving the box empty instead of
            // failing the constructor.
            try
            {
                if (stream != null)
                    _RTFBox.Selection.Load(stream, DataFormats.Rtf);
            }
            catch {}
        }
    }
}
