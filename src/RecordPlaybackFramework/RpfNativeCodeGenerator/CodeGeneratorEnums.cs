using System;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// The language of the generated playback code.
    /// </summary>
    internal enum CodeFormat
    {
        None,
        NativeCppMsaaPlayback,
        ManagedCppMsaaPlayback,
        VBScriptMsaaPlayback,
        PerlScriptMsaaPlayback,
        JavaScriptMsaaPlayback,
        CSMsaaPlayback,
        VBMsaaPlayback,
        XmlMsaaPlayback,
        ElementIdentificationFormat
    }

    /// <summary>
    /// How the recorded texts are pseudo-localized: not at all, with hash brackets, as classic P-Loc, or without string brackets.
    /// </summary>
    internal enum PlocStyles
    {
        None,
        Normal,
        Classic,
        NoStringBrackets
    }

    /// <summary>
    /// Where the tag of a step (its action and element) is placed.
    /// </summary>
    internal enum GenerateTagForQidOptions
    {
        None,
        InComment,
        InConstructor
    }

    /// <summary>
    /// The kind of a resource key: a plain resource string, a language neutral part, or a string composed of other keys.
    /// </summary>
    [Flags]
    internal enum ResKeyClass
    {
        Simple = 0,
        LanguageNeutral = 1,
        Complex = 2
    }

    /// <summary>
    /// The kinds of resources the resource extractor searches; the bits are the search types it receives.
    /// </summary>
    [Flags]
    internal enum ResourceTypes
    {
        Managed = 0x1,
        Html = 0x2,
        Inf = 0x4,
        Msi = 0x8,
        String = 0x10,
        Dialog = 0x20,
        DialogItem = 0x40,
        CTMenu = 0x80,
        NativeMenu = 0x100,
        MessageString = 0x200,
        SdmDialog = 0x400,
        SdmDialogItem = 0x800,
        OfficeString = 0x1000,
        Xml = 0x2000,
        ManagedCTMenu = 0x4000,
        Version = 0x8000,
        Baml = 0x10000
    }

    /// <summary>
    /// Where the globalizer searches for resource keys.
    /// </summary>
    [Flags]
    internal enum SearchStrategies
    {
        InDirectory = 1,
        InLoadedModules = 2,
        InLocalDatabase = 4
    }

    /// <summary>
    /// How the file paths in the found resource keys are written.
    /// </summary>
    internal enum PathGenerationRules
    {
        Full,
        Relative
    }
}
