/*
 * Immutable description of one test against a target path, made of the ContainsAny,
 * NotContainsAny, RangeList and NotRangeList value lists and a Present flag. Each member is
 * nullable, and null means that constraint is absent. The constructor is internal, so instances
 * are created only inside this library.
 */
using System.Collections.Immutable;

namespace NORSANEX.Manifests {
    public class TargetCondition {
        /// <summary>
        /// The item the target conditions should be evaluated with, such as "PFM_Domain".
        /// </summary>
        public string? TargetPath { get; }
        public ImmutableArray<object>? ContainsAny { get; }
        public ImmutableArray<object>? NotContainsAny { get; }
        public ImmutableArray<object>? RangeList { get; }
        public ImmutableArray<object>? NotRangeList { get; }

        public bool? Present { get; }

        internal TargetCondition(string? targetPath,
                                 ImmutableArray<object>? containsAny,
                                 ImmutableArray<object>? notContainsAny,
                                 ImmutableArray<object>? rangeList,
                                 ImmutableArray<object>? notRangeList,
                                 bool? present) {
            TargetPath = targetPath;
            ContainsAny = containsAny;
            NotContainsAny = notContainsAny;
            RangeList = rangeList;
            NotRangeList = notRangeList;
            Present = present;
        }
    }
}
