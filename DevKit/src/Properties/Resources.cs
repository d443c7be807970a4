using System.Drawing;

namespace DevKit.Properties
{
    /// <summary>
    /// DevKit's images. Each is a blank (fully transparent) placeholder of the size it is shown
    /// at; every read gives a new bitmap, which the caller owns.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap AlertError => new Bitmap(64, 64);

        internal static Bitmap AlertWarning => new Bitmap(64, 64);

        internal static Bitmap swiss_made => new Bitmap(96, 32);
    }
}
