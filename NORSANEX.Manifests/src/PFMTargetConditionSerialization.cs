using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace NORSANEX.Manifests {
    using Vocabulary = Serialization.Vocabularies.PFM.ConditionalVocabulary;

    internal partial class PFMConditionalSerialization {
        /// <summary>
        /// Deserializes a Target Condition.
        /// </summary>
        /// <param name="targetConditionDictionary">The serialization of the target condition.</param>
        /// <returns>
        /// The target condition, or `null` if it holds a key that a TargetCondition does not model, or a value of
        /// another type than its key takes; the caller keeps such a dictionary as it is.
        /// </returns>
        internal static TargetCondition? DeserializeTargetCondition(Dictionary<string, object> targetConditionDictionary) {
            string? targetPath = null;
            ImmutableArray<object>? containsAny = null, notContainsAny = null, rangeList = null, notRangeList = null;
            bool? present = null;

            foreach (var (key, value) in targetConditionDictionary) {
                switch (key) {
                case Vocabulary.Target when value is string stringValue:
                    targetPath = stringValue;
                    break;
                case Vocabulary.ContainsAny when value is List<object> list:
                    containsAny = list.ToImmutableArray();
                    break;
                case Vocabulary.NContainsAny when value is List<object> list:
                    notContainsAny = list.ToImmutableArray();
                    break;
                case Vocabulary.RangeList when value is List<object> list:
                    rangeList = list.ToImmutableArray();
                    break;
                case Vocabulary.NRangeList when value is List<object> list:
                    notRangeList = list.ToImmutableArray();
                    break;
                case Vocabulary.Present when value is bool boolValue:
                    present = boolValue;
                    break;
                default:
                    return null;
                }
            }

            return new TargetCondition(targetPath, containsAny, notContainsAny, rangeList, notRangeList, present);
        }
    }
}
