using System;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// The options of the native code generator, as its dialog shows them and the globalizer reads them.
    /// </summary>
    [Serializable]
    internal class GeneratorOptions
    {
        #region Code

        /// <summary>
        /// The language of the generated code.
        /// </summary>
        internal CodeFormat CodeFormat { get; set; } = CodeFormat.CSMsaaPlayback;

        /// <summary>
        /// Calls are made on ScreenElement objects instead of through the playback functions.
        /// </summary>
        internal bool UseScreenElement { get; set; }

        /// <summary>
        /// The code gets its file's frame: imports, a class and a method, or the script's header.
        /// </summary>
        internal bool GeneratePrologEpilog { get; set; } = true;

        /// <summary>
        /// The time between the recorded steps is kept as a sleep.
        /// </summary>
        internal bool PreserveDelays { get; set; }

        /// <summary>
        /// Consecutive keys are sent as one SendKeys string instead of one TypeString a key.
        /// </summary>
        internal bool GenerateSendKeys { get; set; }

        /// <summary>
        /// The QueryIds are declared once in a region of their own and used by name.
        /// </summary>
        internal bool GenerateQidsInSeparateRegion { get; set; } = true;

        /// <summary>
        /// Native C++ declares the QueryIds of the region as #define.
        /// </summary>
        internal bool GenerateDefineQIdForNative { get; set; }

        /// <summary>
        /// Where the tag of a step goes.
        /// </summary>
        internal GenerateTagForQidOptions PlacementOfTagForQId { get; set; }

        #endregion

        #region Globalization

        /// <summary>
        /// How the recorded texts are pseudo-localized.
        /// </summary>
        internal PlocStyles PlocStyle { get; set; }

        /// <summary>
        /// The modules of the recording are written beside the code.
        /// </summary>
        internal bool DumpModulesInfo { get; set; }

        /// <summary>
        /// Resource file paths in the keys are written with the environment variables they begin with.
        /// </summary>
        internal bool UseEnvironmentalVariables { get; set; }

        /// <summary>
        /// The QueryIds' texts are replaced by resource keys.
        /// </summary>
        internal bool GenerateGlobalizedCode { get; set; }

        /// <summary>
        /// The dialog opens with the last search directory instead of the recorded modules' one.
        /// </summary>
        internal bool RememberSearchDirectory { get; set; }

        /// <summary>
        /// Where the resource keys are searched.
        /// </summary>
        internal string SearchDirectory { get; set; }

        /// <summary>
        /// The kinds of resources searched.
        /// </summary>
        internal ResourceTypes ResourceType { get; set; } =
            ResourceTypes.Managed | ResourceTypes.Html | ResourceTypes.Inf | ResourceTypes.Msi | ResourceTypes.String |
            ResourceTypes.Dialog | ResourceTypes.DialogItem | ResourceTypes.CTMenu | ResourceTypes.NativeMenu |
            ResourceTypes.MessageString | ResourceTypes.SdmDialog | ResourceTypes.SdmDialogItem | ResourceTypes.OfficeString |
            ResourceTypes.Xml | ResourceTypes.ManagedCTMenu | ResourceTypes.Version | ResourceTypes.Baml;

        /// <summary>
        /// Where the globalizer searches.
        /// </summary>
        internal SearchStrategies SearchStrategy { get; set; } = SearchStrategies.InDirectory;

        /// <summary>
        /// The globalizer's errors are shown in message boxes; otherwise they are only collected.
        /// </summary>
        internal bool ShowErrorMessages { get; set; } = true;

        #endregion
    }
}
