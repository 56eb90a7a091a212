using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The accessibility technology the elements are taken from.
    /// </summary>
    [Serializable]
    internal enum AccTechnology
    {
        MSAA,
        UIA
    }

    /// <summary>
    /// When the raw hook and WinEvent infos are turned into recorded steps.
    /// </summary>
    [Serializable]
    internal enum RawStepProcessingMode
    {
        /// <summary>As they arrive.</summary>
        Immediate
    }

    /// <summary>
    /// Which mouse moves are recorded.
    /// </summary>
    [Serializable]
    internal enum MouseMoveProcessingMode
    {
        /// <summary>Only the moves while the left button is down.</summary>
        LeftButtonDown
    }
}
