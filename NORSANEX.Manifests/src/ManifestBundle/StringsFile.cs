/*
 * Loads a strings table from binary property-list bytes or from brace-less ASCII text, keeping
 * only string values. It then lazily groups keys of the form name.pfm_field by name. ValueForKey
 * reads the flat table. PFMValuesForKeyName and GetPFMSupport read the grouped view, which is
 * built once from the flat table the constructor fills. If neither format parses,
 * StringsFileParsingFailed is thrown.
 */
using Claunia.PropertyList;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NORSANEX.Manifests.ManifestBundle
{
    class StringsFile
    {
        /// <summary>
        /// Flat key-to-text map; entries whose plist value is not a string are dropped.
        /// </summary>
        Dictionary<string, string> stringsDictionary;
        /// <summary>
        /// Built on first access by GetIntermediaryDictionary and reused afterwards.
        /// </summary>
        Lazy<Dictionary<string, Dictionary<string, string>>> intermediaryDictionary;
        internal StringsFile(string path) : this(File.ReadAllBytes(path)) { }

        internal StringsFile(byte[] data)
        {
            NSDictionary plist = null;
            try
            {
                // A binary plist whose root is not a dictionary leaves plist null, so the text
                // format is tried next.
                if (BinaryPropertyListParser.Parse(data) is NSDictionary dictionary) plist = dictionary;
            }
            catch { }

            if (plist == null)
            {
                var bytes = data.ToList();
                // Strings text is a dictionary body without outer braces, so a brace byte is added
                // at each end: "a" = "b"; becomes {"a" = "b";}.
                bytes.Insert(0, Encoding.UTF8.GetBytes("{")[0]);
                bytes.Add(Encoding.UTF8.GetBytes("}")[0]);
                try
                {
                    if(ASCIIPropertyListParser.Parse(bytes.ToArray()) is NSDictionary dictionary) plist = dictionary;
                }
                catch { }
            }

            if (plist == null)
            {
                throw new StringsFileParsingFailed();
            }

            this.stringsDictionary = new Dictionary<string, string>();
            foreach(var kvp in plist)
            {
                if(kvp.Value is NSString stringValue)
                    this.stringsDictionary[kvp.Key] = stringValue.ToString();
            }

            this.intermediaryDictionary = new(() => GetIntermediaryDictionary());
        }

        Dictionary<string, Dictionary<string, string>> GetIntermediaryDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new();

            // The greedy first group splits at the last dot, so "a.b.pfm_title" gives name "a.b"
            // and field "pfm_title". Keys without such a suffix are skipped.
            var regex = new Regex(@"^(.+)\.(pfm_[^\.]+)$", RegexOptions.Multiline | RegexOptions.Compiled);

            foreach (var kvp in stringsDictionary)
            {
                var match = regex.Matches(kvp.Key).OfType<Match>().FirstOrDefault();
                if (match is null || match.Groups.Count is not 3) continue;
                string pfmName = match.Groups[1].Value;
                string keyName = match.Groups[2].Value;
                Dictionary<string, string> fields;
                if (dictionary.TryGetValue(pfmName, out var existingFields))
                {
                    fields = existingFields;
                }
                else
                {
                    fields = new Dictionary<string, string>();
                    dictionary[pfmName] = fields;
                }
                fields[keyName] = kvp.Value;
            }

            return dictionary;
        }

        internal string? ValueForKey(string key)
        {
            if (this.stringsDictionary.TryGetValue(key, out string value))
            {
                return value;
            }
            return null;
        }

        internal Dictionary<string, string> PFMValuesForKeyName(string keyName)
        {
            Dictionary<string, string> dictionary = default;
            // Looks up by the part before the last dot and returns the cached inner map itself, so
            // caller changes affect later calls. Unknown names give null.
            if (this.intermediaryDictionary.Value?.TryGetValue(keyName, out dictionary) ?? false)
            {
                return dictionary;
            }
            return null;
        }

        internal NSDictionary GetPFMSupport()
        {
            NSDictionary ret = new();
            NSArray sub = new(Array.Empty<NSObject>());
            ret["pfm_subkeys"] = sub;

            foreach(var kvp in this.intermediaryDictionary.Value)
            {
                var subkey = new NSDictionary();
                // A field literally named pfm_name would overwrite this entry.
                subkey["pfm_name"] = new NSString(kvp.Key);
                foreach (var field in kvp.Value)
                {
                    subkey[field.Key] = new NSString(field.Value);
                }
                sub.Add(subkey);
            }

            return ret;
        }
    }

    public class StringsFileParsingFailed : Exception
    {
        public StringsFileParsingFailed() { }
    }
}
