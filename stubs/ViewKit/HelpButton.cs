// Stand-in for the outside ViewKit library (not served by any registry): the help button that
// DevKit.HelpButton derives from and opens its Url on Click.
namespace ViewKit
{
    public class HelpButton : Button
    {
        public HelpButton()
        {
            Content = "?";
        }
    }
}
