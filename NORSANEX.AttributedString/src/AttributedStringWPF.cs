using System;
using System.Windows.Controls;
using System.Windows.Documents;
using Media = System.Windows.Media;

namespace NORSANEX.AttributedString {
    /// <summary>
    /// A collection of methods to output an <see cref="AttributedString"/> to WPF.
    /// </summary>
    public static class AttributedStringWPF {
        /// <summary>
        /// Makes a <see cref="Span"/> out of this attributed string that can be a child of another element in WPF — for example a <see cref="TextBlock"/>.
        /// </summary>
        /// <returns>A <see cref="Span"/> with any number of <see cref="Run"/> instances inside it.</returns>
        public static Span Inlines(this AttributedString attributedString) {
            // Walks the string one run at a time; each pass emits a Run covering a stretch of
            // characters that share the same attributes.
            var characterIndex = 0;
            var result = new Span();

            while (characterIndex < attributedString.Length) {
                var attributes = attributedString.AttributesForCharacter(characterIndex);
                // Stops at the first index with no attributes or no run length, so any remaining
                // text is left out of the Span.
                if (!(attributes?.Attributes is { } attributesDictionary) || !(attributes?.Length is { } length)) {
                    break;
                }

                var run = new Run(attributedString.PlainString.Substring(characterIndex, length));
                foreach (var attribute in attributesDictionary) {
                    if (attribute.Key == Attribute.BackgroundColor && attribute.Value is Media.Brush backgroundColor) {
                        run.Background = backgroundColor;
                    } else if (attribute.Key == Attribute.ForegroundColor && attribute.Value is Media.Brush foregroundColor) {
                        run.Foreground = foregroundColor;
                    } else if (attribute.Key == Attribute.Font && attribute.Value is Media.FontFamily font) {
                        run.FontFamily = font;
                    } else if (attribute.Key == Attribute.TextStyle && attribute.Value is string textStyle) {
                        // The code style overrides any Font attribute only if it comes later in
                        // the dictionary's enumeration; whichever of the two appears last wins.
                        if (textStyle == Attribute.TextStyles.Code) {
                            run.FontFamily = new Media.FontFamily("Consolas");
                        }
                    }
                }

                result.Inlines.Add(run);
                // Jumps past the whole run, so the next lookup starts at the first character with
                // different attributes.
                characterIndex += length;
            }

            return result;
        }
    }
}
