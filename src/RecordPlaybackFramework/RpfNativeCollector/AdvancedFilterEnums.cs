using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The fields of a recorded step an advanced filter reads and writes; All is the whole step.
    /// </summary>
    internal enum RecordedStepFields
    {
        ElementName,
        ElementType,
        ElementClass,
        ElementAdditionalInfo,
        ElementBoundingRectangle,
        ElementValue,
        ElementQueryId,
        ActionName,
        Coordinates,
        KeyModifiers,
        Time,
        HWND,
        All
    }

    /// <summary>
    /// The steps an advanced filter looks at: the current one and the next one.
    /// </summary>
    internal enum TermStepName
    {
        STEP_A,
        STEP_B
    }

    /// <summary>
    /// The relation of a filtering clause.
    /// </summary>
    internal enum RelationCondition
    {
        Equal,
        NotEqual,
        LeftContains,
        RightContains
    }

    /// <summary>
    /// A filter on one step or on two consecutive steps.
    /// </summary>
    internal enum AdvancedFilterTypes
    {
        Unary,
        Binary
    }
}
