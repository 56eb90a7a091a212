using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// What a single QueryId segment of an element may be made of.
    /// </summary>
    [Flags]
    internal enum SingleQIdGenerationFlags
    {
        None = 0,
        UseName = 1,
        UseLanguageNeutralWindowId = 2,
        UseHTMLInfo = 4,
        DontUseControlId = 8
    }
}
