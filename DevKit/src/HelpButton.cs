/*
 * Adds a Url dependency property to the base help button, and on each click opens that address
 * when one is set; while Url is null a click does nothing here.
 */
using System.Windows;
using BetterDP;
using ViewKit;

namespace DevKit
{
    public class HelpButton : ViewKit.HelpButton
    {
        private static readonly DependencyProperty UrlProperty;

        static HelpButton()
        {
            // The null default is what the click handler checks before opening anything.
            UrlProperty = DependencyProperty.Register(nameof(Url), typeof(string), typeof(HelpButton), new PropertyMetadata(null));

            DP.InitializeProperties(typeof(HelpButton));
        }

        public HelpButton()
        {
            Click += (o, e) =>
            {
                string helpURLString = Url;
                if (helpURLString != null)
                {
                    URL.Open(helpURLString);
                }
            };
        }

        public string Url
        {
            get { return GetValue(UrlProperty) as string; }
            set { SetValue(UrlProperty, value); }
        }
    }
}
