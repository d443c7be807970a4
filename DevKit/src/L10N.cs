using System.Collections.Generic;

namespace DevKit
{
    /// <summary>
    /// Looks up DevKit's user-facing strings. Only an English table exists; an unknown key comes
    /// back as itself.
    /// </summary>
    public static class L10N
    {
        static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            ["Acknowledgements_Label"] = "Acknowledgements",
            ["AboutApp(Finder)_Label"] = "About {appName}",
            ["AboutPrivaZa_Label"] = "About PrivaZa",
            ["Error_Label"] = "Error",
            ["Warning_Label"] = "Warning",
            ["OK_UserReply"] = "OK",
            ["Analytics_Info"] = "Send anonymous usage statistics and crash reports to help improve {appName}.",
            ["EULA_Info"] = "Please read the license agreement of {appName}. Click Agree to accept it and continue, or Disagree to quit.",
        };

        public static string Localize(string key)
        {
            return English.TryGetValue(key, out var value) ? value : key;
        }

        /// <summary>
        /// Replaces the placeholder {name} in the string with value, e.g. ("AboutApp(Finder)_Label",
        /// "appName", "cydaTra") gives "About cydaTra".
        /// </summary>
        public static string Localize(string key, string name, string value)
        {
            return Localize(key).Replace("{" + name + "}", value);
        }
    }
}
