using System;
using System.Collections.Generic;
using System.Text;

namespace NORSANEX.AttributedString {
    /// <summary>
    /// The attribute names an <see cref="AttributedString"/> run can carry, and the values
    /// <see cref="AttributedStringWPF"/> understands for them.
    /// </summary>
    public static class Attribute {
        /// <summary>Value: a <see cref="System.Windows.Media.Brush"/>.</summary>
        public const string BackgroundColor = "BackgroundColor";
        /// <summary>Value: a <see cref="System.Windows.Media.Brush"/>.</summary>
        public const string ForegroundColor = "ForegroundColor";
        /// <summary>Value: a <see cref="System.Windows.Media.FontFamily"/>.</summary>
        public const string Font = "Font";
        /// <summary>Value: one of the <see cref="TextStyles"/> strings.</summary>
        public const string TextStyle = "TextStyle";

        public static class TextStyles {
            public const string Code = "Code";
        }
    }

    /// <summary>
    /// A string made of runs, each a stretch of characters sharing one set of attributes.
    /// </summary>
    public sealed class AttributedString {
        readonly int[] runStarts;
        readonly IReadOnlyDictionary<string, object>[] runAttributes;

        /// <summary>
        /// Joins the runs' texts in order; for example ("Run ", plain) and ("dotnet", code) give
        /// "Run dotnet" with two runs. Empty texts are dropped, so every run is at least one
        /// character long.
        /// </summary>
        public AttributedString(params (string Text, IReadOnlyDictionary<string, object> Attributes)[] runs) {
            var text = new StringBuilder();
            var starts = new List<int>();
            var attributes = new List<IReadOnlyDictionary<string, object>>();
            foreach (var run in runs) {
                if (run.Text.Length == 0) {
                    continue;
                }
                starts.Add(text.Length);
                attributes.Add(run.Attributes);
                text.Append(run.Text);
            }
            PlainString = text.ToString();
            runStarts = starts.ToArray();
            runAttributes = attributes.ToArray();
        }

        public string PlainString { get; }

        public int Length => PlainString.Length;

        /// <summary>
        /// The attributes of the run holding the character at index, and how many characters from
        /// index on share them (at least 1); null when index is outside the string.
        /// </summary>
        public (IReadOnlyDictionary<string, object> Attributes, int Length)? AttributesForCharacter(int index) {
            if (index < 0 || index >= Length) {
                return null;
            }
            // The run is the last one starting at or before index.
            var run = Array.BinarySearch(runStarts, index);
            if (run < 0) {
                run = ~run - 1;
            }
            var end = run + 1 < runStarts.Length ? runStarts[run + 1] : Length;
            return (runAttributes[run], end - index);
        }
    }
}
