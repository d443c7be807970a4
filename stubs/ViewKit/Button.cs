// Stand-in for the outside ViewKit library (not served by any registry): its push button, which
// DevKit's XAML and crash windows use as vk:Button.
namespace ViewKit
{
    public class Button : System.Windows.Controls.Button
    {
    }
}
