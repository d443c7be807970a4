/*
 * Opens a URL by trying three launch methods in turn. An error box appears only when the URL is
 * null or empty, or when all three methods fail.
 */
using System;
using System.Diagnostics;

namespace DevKit
{
    public static class URL
    {
        public static void Open(string url)
        {
            if (url == null || url.Length == 0)
            {
                Alert.Box.Error("Cannot open URL because it is null or empty.");
                return;
            }

            try
            {
                // Lets the shell pick the default handler for the URL.
                Process.Start(url);
            }
            catch
            {
                try
                {
                    Process.Start(new ProcessStartInfo("IExplore.exe", url));
                }
                catch
                {
                    try
                    {
                        // Carets are escaped first so the carets added for the other characters
                        // are not doubled; "a&b" becomes "a^&b", which keeps cmd from splitting
                        // the command at the ampersand.
                        url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
                        Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                    }
                    catch (Exception e)
                    {
                        // The message shows the escaped form of the URL.
                        Alert.Box.Error($"Cannot open URL: {url}.\n\nFailed to launch your internet browser. This is probably caused by a security tool running on your computer. Exception message:\n\n{e.Message}");
                    }
                }
            }
        }
    }
}
