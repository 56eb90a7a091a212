using System;

namespace MS.RecordPlaybackFramework.RpfNativeAggregator
{
    /// <summary>
    /// The query of an advanced filter being edited: the one that selects the steps or the one that rewrites them.
    /// </summary>
    internal enum QueryType
    {
        Filtering,
        Output
    }

    /// <summary>
    /// How the advanced filters dialog lists the filters: in their order, grouped by filter group or by element type.
    /// </summary>
    internal enum FilterArrangeType
    {
        InOrder,
        ByGroup,
        ByType
    }
}
