using System.Collections.Immutable;

namespace NORSANEX.Manifests;

/// <summary>
/// A requirement or an exclusion of a setting that applies when its target conditions hold.
/// Target conditions that could not be modelled are kept as they were read.
/// </summary>
public class Conditional(Conditional.Kinds kind,
                         Conditional.RequireStatuses? requireStatus,
                         bool? exclusionDisables,
                         ImmutableArray<TargetCondition> targetConditions,
                         ImmutableArray<ImmutableDictionary<string, object>>? unparseableTargetConditions)
{
    public enum Kinds
    {
        Requirement,
        Exclusion,
    }

    public enum RequireStatuses
    {
        Always,
        Push,
    }

    public Kinds Kind { get; } = kind;
    public RequireStatuses? RequireStatus { get; } = requireStatus;
    public bool? ExclusionDisables { get; } = exclusionDisables;
    public ImmutableArray<TargetCondition> TargetConditions { get; } = targetConditions;
    public ImmutableArray<ImmutableDictionary<string, object>>? UnparseableTargetConditions { get; } = unparseableTargetConditions;
}
