/*
 * Shows the native code generator's options in a two-tab dialog, writes them into the generator's
 * GeneratorOptions, and runs code generation or file globalization on a worker thread. The
 * constructor builds the controls, InitializeDialog loads the stored options into them, and the
 * CheckedChanged handlers keep dependent controls (QueryId sub-options, globalization groups, the
 * remembered #define choice) consistent while the user edits. A separate thread waits on the
 * globalizer's resource key database wait handle and pushes the database details into the
 * Globalization tab through Invoke. Generate Code writes the controls back into the options and
 * starts a thread that produces the code, shows a message box and closes the form through Invoke.
 * Cancel aborts both threads and closes the form.
 */
namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    using Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Threading;
    using System.Globalization;

    /// <summary>
    /// The form keeps the options it read in the constructor in _codeGeneratorOptions. Some
    /// handlers change those options while the dialog is open, and buttonGenerateCode_Click assigns
    /// them back to the generator before generation starts.
    /// </summary>
    internal class UICodeGlobalizerForm : HiddenForm
    {
        #region Variables

        /// <summary>
        /// IsCurrentOSPseudoLoc compares this name ordinally, so case-sensitively, with the
        /// installed UI culture's name.
        /// </summary>
        private const string PseudoLolCultureName = "tk-TM";

        /// <summary>
        /// Dispose releases this container only when it is non-null. InitializeComponent as shown
        /// never assigns it, so the null check skips it.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Set true as the last step of InitializeDialog and false right after Cancel closes the
        /// form. CodeGenerationThreadThread checks it before aborting the database info thread and
        /// invoking Close, so a worker that finishes after Cancel does not touch the closed form.
        /// </summary>
        private bool _dialogValid;
        /// <summary>
        /// A new thread is stored here on each Generate Code click, replacing the previous
        /// reference. Cancel aborts whichever thread this field holds.
        /// </summary>
        private Thread _codeGenerationThread = null;
        /// <summary>
        /// Set by StartSetResourceKeysDatabaseInfoThread and aborted both by Cancel and by the end
        /// of a completed generation, when the dialog is still valid.
        /// </summary>
        private Thread _setResourceKeysDatabaseInfoThread = null;
        /// <summary>
        /// Receives the string returned by GenerateCodeInternal or GlobalizeCodeFromFileInternal.
        /// Only a non-null, non-empty result produces the success message box.
        /// </summary>
        internal string _generatedCode;
        /// <summary>
        /// When true, the worker calls GlobalizeCodeFromFileInternal instead of
        /// GenerateCodeInternal, and the constructor removes the General tab.
        /// </summary>
        internal bool _globalizeCodeFromFile;
        private NativeCodeGenerator _nativeCodeGen;
        private GeneratorOptions _codeGeneratorOptions;

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here: the fields must be set before InitializeDialog reads
        /// _codeGeneratorOptions, InitializeComponent must create the controls before
        /// InitializeDialog sets them, and the tab is removed only afterwards.
        /// </summary>
        internal UICodeGlobalizerForm(NativeCodeGenerator nativeCodeGen, RpfRecordedStepCollection recordedSteps, bool globalizeCodeFromFile)
        {
            _globalizeCodeFromFile = globalizeCodeFromFile;
            _nativeCodeGen = nativeCodeGen;
            _codeGeneratorOptions = (GeneratorOptions)_nativeCodeGen.GeneratorOptions;

            InitializeComponent();

            InitializeDialog(recordedSteps);

            // Globalizing from a file skips playback language and QueryId selection, so the
            // General tab is removed. The two hidden checkboxes keep the values InitializeDialog
            // loaded, and buttonGenerateCode_Click still writes those values back into the
            // options.
            if (_globalizeCodeFromFile)
            {
                tabControlGeneratorProperties.Controls.Remove(tabPageGeneral);
                checkBoxGeneratePSPSCode.Visible = false;
                checkBoxDumpModulesInfo.Visible = false;

            }
        }

        #endregion
        #region WinForms Designer generated code

        private System.Windows.Forms.TabControl tabControlGeneratorProperties;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.GroupBox groupBoxSearchStrategy;
        private System.Windows.Forms.RadioButton radioButtonBinaries;
        private DirectoryTextBox textBoxSearchDirectory;
        private System.Windows.Forms.CheckBox checkBoxSearchInDirectory;
        private System.Windows.Forms.CheckBox checkBoxSearchInModules;
        private System.Windows.Forms.GroupBox groupBoxParametersToGlobalize;
        private System.Windows.Forms.CheckBox checkBoxGlobalizeClassNames;
        private System.Windows.Forms.CheckBox checkBoxGlobalizeNames;
        private System.Windows.Forms.RadioButton radioButtonDontGlobalizeCode;
        private System.Windows.Forms.RadioButton radioButtonGlobalizeCode;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonGenerateCode;
        private System.Windows.Forms.GroupBox groupBoxMsaaPlayback;
        private System.Windows.Forms.TabPage tabPageGlobalization;
        private System.Windows.Forms.RadioButton radioButtonNativeCMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonVBScriptMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonManagedCPPMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonVBMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonCSMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonXMLMsaaPlayback;
        private System.Windows.Forms.CheckBox checkBoxManagedType;
        private System.Windows.Forms.CheckBox checkBoxHTMType;
        private System.Windows.Forms.CheckBox checkBoxINFType;
        private System.Windows.Forms.CheckBox checkBoxMSIType;
        private System.Windows.Forms.CheckBox checkBoxStringType;
        private System.Windows.Forms.CheckBox checkBoxDialogType;
        private System.Windows.Forms.CheckBox checkBoxDialogItemType;
        private System.Windows.Forms.CheckBox checkBoxSDMDialogType;
        private System.Windows.Forms.CheckBox checkBoxSDMDialogItemType;
        private System.Windows.Forms.CheckBox checkBoxCTMENUType;
        private System.Windows.Forms.CheckBox checkBoxNativeMenuType;
        private System.Windows.Forms.CheckBox checkBoxMessageType;
        private System.Windows.Forms.CheckBox checkBoxOfficeStringType;
        private System.Windows.Forms.RadioButton radioButtonPerlScriptMsaaPlayback;
        private System.Windows.Forms.RadioButton radioButtonJavaScriptMsaaPlayback;
        private System.Windows.Forms.CheckBox checkBoxUseScreenElement;
        private System.Windows.Forms.StatusStrip statusStripGlobalization;
        private System.Windows.Forms.ToolStripStatusLabel statusStripPanelStatusText;
        private System.Windows.Forms.CheckBox checkBoxSearchInLocalDatabase;
        private System.Windows.Forms.GroupBox groupBoxLocalResourceKeyDb;
        private System.Windows.Forms.Label labelResKeyDbCreated;
        private System.Windows.Forms.Label labelResKeyDbMachine;
        private System.Windows.Forms.Label labelResKeyDbEntries;
        private System.Windows.Forms.TextBox textBoxResKeyDbCreated;
        private System.Windows.Forms.TextBox textBoxResKeyDbMachine;
        private System.Windows.Forms.TextBox textBoxResKeyDbEntries;
        private DirectoryTextBox textBoxResKeyDbInitialDir;
        private System.Windows.Forms.Label labelResKeyDbInitialDir;
        private System.Windows.Forms.Label labelUseTab;
        private System.Windows.Forms.CheckBox checkBoxSearchInRemoteSQLDatabase;
        private System.Windows.Forms.CheckBox checkBoxPrologEpilog;
        private System.Windows.Forms.CheckBox checkBoxPreserveDelays;
        private System.Windows.Forms.GroupBox groupBoxAdditionalOptions;
        private System.Windows.Forms.CheckBox checkBoxXMLType;
        private System.Windows.Forms.CheckBox checkBoxSendKeys;
        private System.Windows.Forms.CheckBox checkBoxDumpModulesInfo;
        private System.Windows.Forms.CheckBox checkBoxUseEnvironmentalVariables;
        private System.Windows.Forms.CheckBox checkBoxRememberSearchDirectory;
        private System.Windows.Forms.RadioButton radioButtonInLCXFiles;
        private System.Windows.Forms.CheckBox checkBoxVersionType;
        private System.Windows.Forms.CheckBox checkBoxManagedCTMType;
        private System.Windows.Forms.CheckBox checkBoxGenerateQIdsInSeparateRegion;
        private System.Windows.Forms.GroupBox groupBoxQueryIdGeneration;
        private System.Windows.Forms.RadioButton radioButtonGenerateTagInConstructor;
        private System.Windows.Forms.RadioButton radioButtonDontGenerateTag;
        private System.Windows.Forms.RadioButton radioButtonGenerateTagInComment;
        private System.Windows.Forms.CheckBox checkBoxGenerateasDefine;
        private System.Windows.Forms.CheckBox checkBoxBAMLType;
        private System.Windows.Forms.CheckBox checkBoxGeneratePSPSCode;
        #endregion

        #region SetResourceKeysDatabaseInfo

        /// <summary>
        /// Runs on the UI thread through Invoke from SetResourceKeysDatabaseInfoThread, which
        /// passes this form as form. ready says whether the database wait handle has been
        /// signalled, and the four read-only text boxes show either the database details or a
        /// placeholder.
        /// </summary>
        private void SetResourceKeysDatabaseInfoFunction(UICodeGlobalizerForm form, bool ready)
        // invoked from another thread
        {
            // This runs first so the globalization groups match the radio selection. It also
            // resets the P-Loc and environment-variable checkboxes from the options whenever
            // globalization is selected.
            form.EnableGlobalizationGroupBoxes();

            // With no database in use, local-database search is unchecked and disabled. That keeps
            // buttonGenerateCode_Click from adding InLocalDatabase to the search strategies.
            if (_nativeCodeGen._codeGlobalizer._useResourceKeyDatabase == false)
            {
                form.textBoxResKeyDbEntries.Text = form.textBoxResKeyDbMachine.Text = form.textBoxResKeyDbCreated.Text = form.textBoxResKeyDbInitialDir.Text = "Database is not available";
                form.checkBoxSearchInLocalDatabase.Checked = false;
                form.checkBoxSearchInLocalDatabase.Enabled = false;
            }
            else
            {
                // Both conditions are needed. On the first of two calls ready is false and the
                // placeholder is shown, and the second call replaces it once loading has finished.
                if (CodeGlobalizer._resourceKeyDatabase != null && ready)
                {
                    // The creation date and entry count are formatted with the current culture,
                    // matching what the user sees elsewhere in the UI.
                    form.textBoxResKeyDbCreated.Text = CodeGlobalizer._resourceKeyDatabase.Date.ToString(CultureInfo.CurrentCulture);
                    form.textBoxResKeyDbMachine.Text = CodeGlobalizer._resourceKeyDatabase.MachineName;
                    form.textBoxResKeyDbInitialDir.Text = CodeGlobalizer._resourceKeyDatabase.InitialDirectory;
                    form.textBoxResKeyDbEntries.Text = CodeGlobalizer._resourceKeyDatabase.ResourceKeys.Count.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    form.textBoxResKeyDbEntries.Text = form.textBoxResKeyDbMachine.Text = form.textBoxResKeyDbCreated.Text = form.textBoxResKeyDbInitialDir.Text = "Database is not available";
                }
            }
        }

        /// <summary>
        /// Polls the database-loaded wait handle with a 1 ms timeout. If it is already signalled,
        /// the form gets one update with ready true. Otherwise it gets two updates: a ready-false
        /// update now, then a blocking wait for the handle, then a ready-true update.
        /// </summary>
        internal void SetResourceKeysDatabaseInfoThread()
        // not a great way to do it, especially requiring form visibility, but seems okay for now
        {
            object[] args = null;
            int count = 1;

            // WaitOne(1, false) checks the signal without really waiting; false means the call
            // does not exit the synchronization context.
            if (_nativeCodeGen._codeGlobalizer._resourceKeyDatabaseLoaded.WaitOne(1, false) == false)
            {
                args = new object[2] { this, false };
                count = 2;
            }
            else
            {
                args = new object[2] { this, true };
            }

            // Waits for the form to become visible before calling Invoke, because Control.Invoke
            // needs the window handle to exist. That is at most 60 checks 500 ms apart, about 30
            // seconds. After that the loop continues anyway, and a failed Invoke is caught below.
            for (int i = 0; i < 60; i++)
            {
                if (this.Visible)
                {
                    break;
                }
                Thread.Sleep(500);
            }
            for (int i = 0; i < count; i++)
            {
                try
                {
                    // Invoke marshals the update onto the UI thread and blocks this thread until
                    // the update returns.
                    this.Invoke(new SetResourceKeysDatabaseInfoDelegate(SetResourceKeysDatabaseInfoFunction), args);
                }
                catch (InvalidOperationException)
                {
                    // not necessarily a problem
                }
                // This happens only after the first, not-ready update. The thread blocks with no
                // timeout until the database finishes loading, then switches args to ready true
                // for the second pass. Cancel or the end of generation aborts the thread while it
                // waits here.
                if (count == 2 && i == 0)
                {
                    _nativeCodeGen._codeGlobalizer._resourceKeyDatabaseLoaded.WaitOne();
                    args = new object[2] { this, true };
                }
            }
        }
        /// <summary>
        /// Keeps the thread reference in a field so that Cancel and CodeGenerationThreadThread can
        /// abort it later.
        /// </summary>
        internal void StartSetResourceKeysDatabaseInfoThread()
        {
            _setResourceKeysDatabaseInfoThread = new Thread(new ThreadStart(SetResourceKeysDatabaseInfoThread));
            _setResourceKeysDatabaseInfoThread.Start();
        }
        #endregion

        #region Static utility methods

        /// <summary>
        /// Derives a starting search directory by trimming the candidate to the characters it
        /// shares with each step's MainModulePath, stopping at the first mismatch. Example:
        /// "C:\App\bin\a.exe" then "C:\App\lib\b.exe" differ at index 7, so the result is
        /// "C:\App\". The trim is by character, not by path segment: "C:\Apps\x" and "C:\App\y"
        /// give "C:\App".
        /// </summary>
        internal static string ComposeInitialSearchDirectory(RpfRecordedStepCollection recordedSteps)
        {
            string searchDirectory = null;
            if (recordedSteps != null)
            {
                foreach (RpfNativeCollector.RecordedStep step in recordedSteps)
                {
                    // A step with a null MainModulePath leaves the candidate unset, or untouched,
                    // because the loop condition below stops at once. The next non-null path then
                    // becomes the candidate.
                    if (searchDirectory == null)
                    {
                        searchDirectory = step.MainModulePath;
                    }
                    else
                    {
                        // The loop stops at the end of the shorter string. When one string matches
                        // the start of the other, no mismatch is found and the candidate is left
                        // unchanged.
                        for (int i = 0; step.MainModulePath != null && i < step.MainModulePath.Length && i < searchDirectory.Length; i++)
                        {
                            if (searchDirectory[i] != step.MainModulePath[i])
                            {
                                searchDirectory = searchDirectory.Substring(0, i);
                                break;
                            }
                        }
                    }
                }
            }
            // A null step collection, all-null paths, or paths that differ at index 0 (for example
            // "C:\..." and "D:\...", which give Substring(0, 0)) fall back to the windir
            // environment variable. GetEnvironmentVariable returns null if that variable is not
            // set.
            if (searchDirectory == null || searchDirectory.Length == 0)
            {
                searchDirectory = Environment.GetEnvironmentVariable("windir");
            }
            return searchDirectory;
        }

        /// <summary>
        /// InstalledUICulture is the UI culture the operating system was installed with, not the
        /// current thread's culture, so changing thread culture does not affect this check.
        /// </summary>
        private static bool IsCurrentOSPseudoLoc()
        {
            return CultureInfo.InstalledUICulture.Name.Equals(PseudoLolCultureName, StringComparison.Ordinal);
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Derives the QueryId sub-option states from the playback language and the two QueryId
        /// checkboxes. The separate-region choice is kept only for Native C or C#. #define is
        /// enabled only for Native C with a separate region. The tag radios are enabled only with a
        /// separate region and no active #define. A checked #define selects Don't Generate Tag.
        /// </summary>
        private void EnableQueryIdGenerationOption()
        {
            if (!radioButtonNativeCMsaaPlayback.Checked && !radioButtonCSMsaaPlayback.Checked)
            {
                // Setting Checked to false changes the value only if the box was checked. In that
                // case its CheckedChanged handler calls this method again before this call
                // continues.
                checkBoxGenerateQIdsInSeparateRegion.Checked = false;
            }

            // Example: with C# selected and a separate region, this is false, so #define is
            // disabled while the tag radios below stay enabled.
            checkBoxGenerateasDefine.Enabled = radioButtonNativeCMsaaPlayback.Checked && checkBoxGenerateQIdsInSeparateRegion.Checked;
            // The designer also creates this radio disabled. InitializeDialog and the worker may
            // still read its Checked state.
            radioButtonGenerateTagInConstructor.Enabled = false; // Should be disabled all the time

            // Example: Native C, separate region and #define all checked makes both tag radios
            // disabled, and the step below selects Don't Generate Tag. Unchecking the separate
            // region also disables them.
            if ((checkBoxGenerateasDefine.Checked && checkBoxGenerateasDefine.Enabled)||!checkBoxGenerateQIdsInSeparateRegion.Checked)
            {
                radioButtonGenerateTagInComment.Enabled = false;
                radioButtonDontGenerateTag.Enabled = false;
            }
            else
            {
                radioButtonGenerateTagInComment.Enabled = true;
                radioButtonDontGenerateTag.Enabled = true;
            }

            // This tests Checked without Enabled, so a checked but disabled #define box still
            // forces Don't Generate Tag. The Native C handler clears the box when another language
            // is chosen.
            if (checkBoxGenerateasDefine.Checked)
            {
                radioButtonDontGenerateTag.Checked = true;
            }

        }
        /// <summary>
        /// Enables or disables the globalization controls to match the Globalize code radio.
        /// Enabling them overwrites the P-Loc and environment-variable checkboxes from the OS
        /// culture and stored options, so an earlier user change to them is lost on each call.
        /// Disabling clears only the P-Loc box. buttonGenerateCode_Click skips both options while
        /// their boxes are disabled.
        /// </summary>
        private void EnableGlobalizationGroupBoxes()
        {
            if (radioButtonGlobalizeCode.Checked)
            {
                this.groupBoxSearchStrategy.Enabled = true;
                this.groupBoxParametersToGlobalize.Enabled = true;
                this.checkBoxGeneratePSPSCode.Enabled = true;
                // The box is checked when the installed UI culture matches PseudoLolCultureName or
                // the stored PlocStyle is Classic.
                this.checkBoxGeneratePSPSCode.Checked = IsCurrentOSPseudoLoc() || _codeGeneratorOptions.PlocStyle == PlocStyles.Classic;
                this.checkBoxUseEnvironmentalVariables.Enabled = true;
                this.checkBoxUseEnvironmentalVariables.Checked = _codeGeneratorOptions.UseEnvironmentalVariables;
            }
            else
            {
                this.groupBoxSearchStrategy.Enabled = false;
                this.groupBoxParametersToGlobalize.Enabled = false;
                this.checkBoxGeneratePSPSCode.Enabled = false;
                this.checkBoxGeneratePSPSCode.Checked = false;
                this.checkBoxUseEnvironmentalVariables.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Copies the stored options into the controls. Setting a control's Checked value raises
        /// the CheckedChanged handlers wired up in InitializeComponent, so the order of these
        /// assignments decides which dependent state ends up on screen.
        /// </summary>
        internal void InitializeDialog(RpfRecordedStepCollection recordedSteps)
        {
            //
            // Set tab generic info
            //

            this.checkBoxUseScreenElement.Checked = _codeGeneratorOptions.UseScreenElement;
            this.checkBoxPrologEpilog.Checked = _codeGeneratorOptions.GeneratePrologEpilog;
            this.checkBoxPreserveDelays.Checked = _codeGeneratorOptions.PreserveDelays;
            this.checkBoxSendKeys.Checked = _codeGeneratorOptions.GenerateSendKeys;
            this.checkBoxGenerateQIdsInSeparateRegion.Checked = _codeGeneratorOptions.GenerateQidsInSeparateRegion;
            this.checkBoxGenerateasDefine.Checked = _codeGeneratorOptions.GenerateDefineQIdForNative;
            this.checkBoxGeneratePSPSCode.Checked = (_codeGeneratorOptions.PlocStyle == PlocStyles.Classic && radioButtonGlobalizeCode.Checked);
            this.checkBoxDumpModulesInfo.Checked = _codeGeneratorOptions.DumpModulesInfo;
            this.checkBoxUseEnvironmentalVariables.Checked = (_codeGeneratorOptions.UseEnvironmentalVariables && radioButtonGlobalizeCode.Checked);

            // If the option is false the radio is already unchecked, so no CheckedChanged fires.
            // The group boxes then keep their designer enabled state until
            // EnableGlobalizationGroupBoxes next runs, for example from
            // SetResourceKeysDatabaseInfoFunction.
            this.radioButtonGlobalizeCode.Checked = _codeGeneratorOptions.GenerateGlobalizedCode;
            this.checkBoxRememberSearchDirectory.Checked = _codeGeneratorOptions.RememberSearchDirectory;
            
            // A remembered directory is restored as stored. Otherwise a directory is composed from
            // the recorded steps' module paths, falling back to windir.
            if (_codeGeneratorOptions.RememberSearchDirectory)
            {
                textBoxSearchDirectory.Text = _codeGeneratorOptions.SearchDirectory;
            }
            else
            {
                textBoxSearchDirectory.Text = ComposeInitialSearchDirectory(recordedSteps);
            }

            // There is no default case. An unmatched value leaves the tag radios in their designer
            // state, and the worker then keeps the previous PlacementOfTagForQId if none of them
            // is checked.
            switch (_codeGeneratorOptions.PlacementOfTagForQId)
            {
                case GenerateTagForQidOptions.None:
                    radioButtonDontGenerateTag.Checked = true;
                    break;
                case GenerateTagForQidOptions.InComment:
                    radioButtonGenerateTagInComment.Checked = true;
                    break;
                case GenerateTagForQidOptions.InConstructor:
                    radioButtonGenerateTagInConstructor.Checked = true;
                    break;
            }


            switch (_codeGeneratorOptions.CodeFormat)
            {
                case CodeFormat.NativeCppMsaaPlayback:
                    radioButtonNativeCMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.ManagedCppMsaaPlayback:
                    radioButtonManagedCPPMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.VBScriptMsaaPlayback:
                    radioButtonVBScriptMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.PerlScriptMsaaPlayback:
                    radioButtonPerlScriptMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.JavaScriptMsaaPlayback:
                    radioButtonJavaScriptMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.CSMsaaPlayback: // Managed code (no COM reference)
                    radioButtonCSMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.VBMsaaPlayback: // Visual Basic code (no COM reference)
                    radioButtonVBMsaaPlayback.Checked = true;
                    break;
                case CodeFormat.XmlMsaaPlayback: // Xml code (no COM reference)
                    radioButtonXMLMsaaPlayback.Checked = true;
                    break;
                default:
                    radioButtonNativeCMsaaPlayback.Checked = true;
                    break;
            }
            // Called explicitly because keeping the designer's Native C selection raises no
            // CheckedChanged event, so no handler would evaluate the QueryId options.
            EnableQueryIdGenerationOption();
            //
            // Set resource types
            //
            this.checkBoxManagedType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Managed) == ResourceTypes.Managed);
            // Each resource-type checkbox is checked only when all bits of its flag are set in
            // ResourceType. buttonGenerateCode_Click rebuilds the value from these boxes.
            this.checkBoxHTMType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Html) == ResourceTypes.Html);
            this.checkBoxINFType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Inf) == ResourceTypes.Inf);
            this.checkBoxMSIType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Msi) == ResourceTypes.Msi);
            this.checkBoxStringType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.String) == ResourceTypes.String);
            this.checkBoxDialogType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Dialog) == ResourceTypes.Dialog);
            this.checkBoxDialogItemType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.DialogItem) == ResourceTypes.DialogItem);
            this.checkBoxCTMENUType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.CTMenu) == ResourceTypes.CTMenu);
            this.checkBoxNativeMenuType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.NativeMenu) == ResourceTypes.NativeMenu);
            this.checkBoxMessageType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.MessageString) == ResourceTypes.MessageString);
            this.checkBoxSDMDialogType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.SdmDialog) == ResourceTypes.SdmDialog);
            this.checkBoxSDMDialogItemType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.SdmDialogItem) == ResourceTypes.SdmDialogItem);
            this.checkBoxOfficeStringType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.OfficeString) == ResourceTypes.OfficeString);
            this.checkBoxXMLType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Xml) == ResourceTypes.Xml);
            this.checkBoxManagedCTMType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.ManagedCTMenu) == ResourceTypes.ManagedCTMenu);
            this.checkBoxVersionType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Version) == ResourceTypes.Version);
            this.checkBoxBAMLType.Checked = ((_codeGeneratorOptions.ResourceType & ResourceTypes.Baml) == ResourceTypes.Baml);

            //
            // Set search strategies
            //
            this.checkBoxSearchInDirectory.Checked = ((_codeGeneratorOptions.SearchStrategy & SearchStrategies.InDirectory) == SearchStrategies.InDirectory);
            // The search-strategy checkboxes are loaded the same way from SearchStrategy. Remote
            // SQL and LCX have no flag here and keep their designer state.
            this.checkBoxSearchInModules.Checked = ((_codeGeneratorOptions.SearchStrategy & SearchStrategies.InLoadedModules) == SearchStrategies.InLoadedModules);
            this.checkBoxSearchInLocalDatabase.Checked = ((_codeGeneratorOptions.SearchStrategy & SearchStrategies.InLocalDatabase) == SearchStrategies.InLocalDatabase);

            // In QueryIds-only mode the QueryId and additional-option groups are hidden.
            // buttonGenerateCode_Click then stores GenerateQidsInSeparateRegion as true whatever
            // the hidden box says.
            if (NativeCodeGenerator.QueryIdsOnly)
            {
                this.Text = "RPF Native Qurty Id Generator Properties (Smart Globalizer Version 4.1)";
                this.groupBoxQueryIdGeneration.Visible = false;
                this.groupBoxAdditionalOptions.Visible = false;
            }

            // Set only after every control has been loaded. A cancel clears it again.
            _dialogValid = true;
        }

        /// <summary>
        /// Disposes the component container, when there is one, before the base class releases the
        /// form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region GenerateCode, Cancel

        /// <summary>
        /// Builds the controls and wires their events. The designer defaults (Native C, Don't
        /// globalize code, every resource type and search strategy checked) are largely overwritten
        /// by InitializeDialog. The form has no control box, so Generate Code and Cancel are its
        /// only exits.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonGenerateCode = new System.Windows.Forms.Button();
            this.tabControlGeneratorProperties = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.groupBoxQueryIdGeneration = new System.Windows.Forms.GroupBox();
            this.checkBoxGenerateasDefine = new System.Windows.Forms.CheckBox();
            this.radioButtonDontGenerateTag = new System.Windows.Forms.RadioButton();
            this.radioButtonGenerateTagInComment = new System.Windows.Forms.RadioButton();
            this.radioButtonGenerateTagInConstructor = new System.Windows.Forms.RadioButton();
            this.checkBoxGenerateQIdsInSeparateRegion = new System.Windows.Forms.CheckBox();
            this.groupBoxAdditionalOptions = new System.Windows.Forms.GroupBox();
            this.checkBoxSendKeys = new System.Windows.Forms.CheckBox();
            this.checkBoxPreserveDelays = new System.Windows.Forms.CheckBox();
            this.checkBoxUseScreenElement = new System.Windows.Forms.CheckBox();
            this.checkBoxPrologEpilog = new System.Windows.Forms.CheckBox();
            this.groupBoxMsaaPlayback = new System.Windows.Forms.GroupBox();
            this.radioButtonJavaScriptMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonPerlScriptMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonXMLMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonCSMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonVBMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonManagedCPPMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonVBScriptMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.radioButtonNativeCMsaaPlayback = new System.Windows.Forms.RadioButton();
            this.tabPageGlobalization = new System.Windows.Forms.TabPage();
            this.checkBoxGeneratePSPSCode = new System.Windows.Forms.CheckBox();
            this.checkBoxUseEnvironmentalVariables = new System.Windows.Forms.CheckBox();
            this.checkBoxDumpModulesInfo = new System.Windows.Forms.CheckBox();
            this.groupBoxLocalResourceKeyDb = new System.Windows.Forms.GroupBox();
            this.labelResKeyDbInitialDir = new System.Windows.Forms.Label();
            this.textBoxResKeyDbInitialDir = new DirectoryTextBox(50);
            this.textBoxResKeyDbEntries = new System.Windows.Forms.TextBox();
            this.textBoxResKeyDbMachine = new System.Windows.Forms.TextBox();
            this.textBoxResKeyDbCreated = new System.Windows.Forms.TextBox();
            this.labelResKeyDbEntries = new System.Windows.Forms.Label();
            this.labelResKeyDbMachine = new System.Windows.Forms.Label();
            this.labelResKeyDbCreated = new System.Windows.Forms.Label();
            this.statusStripGlobalization = new System.Windows.Forms.StatusStrip();
            this.statusStripPanelStatusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBoxSearchStrategy = new System.Windows.Forms.GroupBox();
            this.checkBoxManagedCTMType = new System.Windows.Forms.CheckBox();
            this.checkBoxVersionType = new System.Windows.Forms.CheckBox();
            this.checkBoxRememberSearchDirectory = new System.Windows.Forms.CheckBox();
            this.radioButtonInLCXFiles = new System.Windows.Forms.RadioButton();
            this.checkBoxXMLType = new System.Windows.Forms.CheckBox();
            this.checkBoxSearchInRemoteSQLDatabase = new System.Windows.Forms.CheckBox();
            this.labelUseTab = new System.Windows.Forms.Label();
            this.checkBoxSearchInLocalDatabase = new System.Windows.Forms.CheckBox();
            this.checkBoxOfficeStringType = new System.Windows.Forms.CheckBox();
            this.checkBoxMessageType = new System.Windows.Forms.CheckBox();
            this.checkBoxNativeMenuType = new System.Windows.Forms.CheckBox();
            this.checkBoxCTMENUType = new System.Windows.Forms.CheckBox();
            this.checkBoxSDMDialogItemType = new System.Windows.Forms.CheckBox();
            this.checkBoxSDMDialogType = new System.Windows.Forms.CheckBox();
            this.checkBoxDialogItemType = new System.Windows.Forms.CheckBox();
            this.checkBoxDialogType = new System.Windows.Forms.CheckBox();
            this.checkBoxStringType = new System.Windows.Forms.CheckBox();
            this.checkBoxMSIType = new System.Windows.Forms.CheckBox();
            this.checkBoxINFType = new System.Windows.Forms.CheckBox();
            this.checkBoxHTMType = new System.Windows.Forms.CheckBox();
            this.checkBoxManagedType = new System.Windows.Forms.CheckBox();
            this.radioButtonBinaries = new System.Windows.Forms.RadioButton();
            this.textBoxSearchDirectory = new DirectoryTextBox(75);
            this.checkBoxSearchInDirectory = new System.Windows.Forms.CheckBox();
            this.checkBoxSearchInModules = new System.Windows.Forms.CheckBox();
            this.groupBoxParametersToGlobalize = new System.Windows.Forms.GroupBox();
            this.checkBoxGlobalizeClassNames = new System.Windows.Forms.CheckBox();
            this.checkBoxGlobalizeNames = new System.Windows.Forms.CheckBox();
            this.radioButtonDontGlobalizeCode = new System.Windows.Forms.RadioButton();
            this.radioButtonGlobalizeCode = new System.Windows.Forms.RadioButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxBAMLType = new System.Windows.Forms.CheckBox();
            this.tabControlGeneratorProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.groupBoxQueryIdGeneration.SuspendLayout();
            this.groupBoxAdditionalOptions.SuspendLayout();
            this.groupBoxMsaaPlayback.SuspendLayout();
            this.tabPageGlobalization.SuspendLayout();
            this.groupBoxLocalResourceKeyDb.SuspendLayout();
            this.statusStripGlobalization.SuspendLayout();
            this.groupBoxSearchStrategy.SuspendLayout();
            this.groupBoxParametersToGlobalize.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonGenerateCode
            // 
            this.buttonGenerateCode.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonGenerateCode.Location = new System.Drawing.Point(146, 441);
            this.buttonGenerateCode.Name = "buttonGenerateCode";
            this.buttonGenerateCode.Size = new System.Drawing.Size(111, 23);
            this.buttonGenerateCode.TabIndex = 5;
            this.buttonGenerateCode.Text = "Generate Code";
            this.buttonGenerateCode.Click += new System.EventHandler(this.buttonGenerateCode_Click);
            // 
            // tabControlGeneratorProperties
            // 
            this.tabControlGeneratorProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlGeneratorProperties.Controls.Add(this.tabPageGeneral);
            this.tabControlGeneratorProperties.Controls.Add(this.tabPageGlobalization);
            this.tabControlGeneratorProperties.Location = new System.Drawing.Point(9, 10);
            this.tabControlGeneratorProperties.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.tabControlGeneratorProperties.Name = "tabControlGeneratorProperties";
            this.tabControlGeneratorProperties.SelectedIndex = 0;
            this.tabControlGeneratorProperties.ShowToolTips = true;
            this.tabControlGeneratorProperties.Size = new System.Drawing.Size(468, 421);
            this.tabControlGeneratorProperties.TabIndex = 8;
            this.tabControlGeneratorProperties.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.groupBoxQueryIdGeneration);
            this.tabPageGeneral.Controls.Add(this.groupBoxAdditionalOptions);
            this.tabPageGeneral.Controls.Add(this.groupBoxMsaaPlayback);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(460, 395);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            // 
            // groupBoxQueryIdGeneration
            // 
            this.groupBoxQueryIdGeneration.Controls.Add(this.checkBoxGenerateasDefine);
            this.groupBoxQueryIdGeneration.Controls.Add(this.radioButtonDontGenerateTag);
            this.groupBoxQueryIdGeneration.Controls.Add(this.radioButtonGenerateTagInComment);
            this.groupBoxQueryIdGeneration.Controls.Add(this.radioButtonGenerateTagInConstructor);
            this.groupBoxQueryIdGeneration.Controls.Add(this.checkBoxGenerateQIdsInSeparateRegion);
            this.groupBoxQueryIdGeneration.Location = new System.Drawing.Point(6, 156);
            this.groupBoxQueryIdGeneration.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.groupBoxQueryIdGeneration.Name = "groupBoxQueryIdGeneration";
            this.groupBoxQueryIdGeneration.Size = new System.Drawing.Size(430, 125);
            this.groupBoxQueryIdGeneration.TabIndex = 15;
            this.groupBoxQueryIdGeneration.TabStop = false;
            this.groupBoxQueryIdGeneration.Text = "QueryId Generation";
            // 
            // checkBoxGenerateasDefine
            // 
            this.checkBoxGenerateasDefine.AutoSize = true;
            this.checkBoxGenerateasDefine.Location = new System.Drawing.Point(216, 88);
            this.checkBoxGenerateasDefine.Name = "checkBoxGenerateasDefine";
            this.checkBoxGenerateasDefine.Size = new System.Drawing.Size(183, 17);
            this.checkBoxGenerateasDefine.TabIndex = 19;
            this.checkBoxGenerateasDefine.Text = "Generate as #define for Native C";
            this.checkBoxGenerateasDefine.UseVisualStyleBackColor = true;
            this.checkBoxGenerateasDefine.CheckedChanged += new System.EventHandler(this.checkBoxGenerateasDefine_CheckedChanged);
            // 
            // radioButtonDontGenerateTag
            // 
            this.radioButtonDontGenerateTag.AutoSize = true;
            this.radioButtonDontGenerateTag.Location = new System.Drawing.Point(37, 87);
            this.radioButtonDontGenerateTag.Name = "radioButtonDontGenerateTag";
            this.radioButtonDontGenerateTag.Size = new System.Drawing.Size(125, 17);
            this.radioButtonDontGenerateTag.TabIndex = 18;
            this.radioButtonDontGenerateTag.Text = "Don\'t Generate Tag";
            this.radioButtonDontGenerateTag.UseVisualStyleBackColor = true;
            // 
            // radioButtonGenerateTagInComment
            // 
            this.radioButtonGenerateTagInComment.AutoSize = true;
            this.radioButtonGenerateTagInComment.Location = new System.Drawing.Point(37, 64);
            this.radioButtonGenerateTagInComment.Name = "radioButtonGenerateTagInComment";
            this.radioButtonGenerateTagInComment.Size = new System.Drawing.Size(156, 17);
            this.radioButtonGenerateTagInComment.TabIndex = 17;
            this.radioButtonGenerateTagInComment.TabStop = true;
            this.radioButtonGenerateTagInComment.Text = "Generate Tag In Comment";
            this.radioButtonGenerateTagInComment.UseVisualStyleBackColor = true;
            // 
            // radioButtonGenerateTagInConstructor
            // 
            this.radioButtonGenerateTagInConstructor.AutoSize = true;
            this.radioButtonGenerateTagInConstructor.Location = new System.Drawing.Point(37, 42);
            this.radioButtonGenerateTagInConstructor.Name = "radioButtonGenerateTagInConstructor";
            this.radioButtonGenerateTagInConstructor.Size = new System.Drawing.Size(166, 17);
            this.radioButtonGenerateTagInConstructor.TabIndex = 16;
            this.radioButtonGenerateTagInConstructor.Text = "Generate Tag In Constructor";
            this.radioButtonGenerateTagInConstructor.UseVisualStyleBackColor = true;
            this.radioButtonGenerateTagInConstructor.Enabled = false;
            // 
            // checkBoxGenerateQIdsInSeparateRegion
            // 
            this.checkBoxGenerateQIdsInSeparateRegion.AutoSize = true;
            this.checkBoxGenerateQIdsInSeparateRegion.Location = new System.Drawing.Point(13, 19);
            this.checkBoxGenerateQIdsInSeparateRegion.Name = "checkBoxGenerateQIdsInSeparateRegion";
            this.checkBoxGenerateQIdsInSeparateRegion.Size = new System.Drawing.Size(133, 17);
            this.checkBoxGenerateQIdsInSeparateRegion.TabIndex = 15;
            this.checkBoxGenerateQIdsInSeparateRegion.Text = "Generate QIds in a separate region";
            this.checkBoxGenerateQIdsInSeparateRegion.UseVisualStyleBackColor = true;
            this.checkBoxGenerateQIdsInSeparateRegion.CheckedChanged += new System.EventHandler(this.checkBoxGenerateQIdsInCode_CheckedChanged);
            // 
            // groupBoxAdditionalOptions
            // 
            this.groupBoxAdditionalOptions.Controls.Add(this.checkBoxSendKeys);
            this.groupBoxAdditionalOptions.Controls.Add(this.checkBoxPreserveDelays);
            this.groupBoxAdditionalOptions.Controls.Add(this.checkBoxUseScreenElement);
            this.groupBoxAdditionalOptions.Controls.Add(this.checkBoxPrologEpilog);
            this.groupBoxAdditionalOptions.Location = new System.Drawing.Point(7, 298);
            this.groupBoxAdditionalOptions.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.groupBoxAdditionalOptions.Name = "groupBoxAdditionalOptions";
            this.groupBoxAdditionalOptions.Size = new System.Drawing.Size(430, 91);
            this.groupBoxAdditionalOptions.TabIndex = 13;
            this.groupBoxAdditionalOptions.TabStop = false;
            this.groupBoxAdditionalOptions.Text = "Additional Options";
            // 
            // checkBoxSendKeys
            // 
            this.checkBoxSendKeys.AutoSize = true;
            this.checkBoxSendKeys.Location = new System.Drawing.Point(190, 41);
            this.checkBoxSendKeys.Name = "checkBoxSendKeys";
            this.checkBoxSendKeys.Size = new System.Drawing.Size(224, 17);
            this.checkBoxSendKeys.TabIndex = 14;
            this.checkBoxSendKeys.Text = "Generate SendKeys instead of TypeString";
            // 
            // checkBoxPreserveDelays
            // 
            this.checkBoxPreserveDelays.AutoSize = true;
            this.checkBoxPreserveDelays.Location = new System.Drawing.Point(190, 18);
            this.checkBoxPreserveDelays.Name = "checkBoxPreserveDelays";
            this.checkBoxPreserveDelays.Size = new System.Drawing.Size(178, 17);
            this.checkBoxPreserveDelays.TabIndex = 13;
            this.checkBoxPreserveDelays.Text = "Preserve Delays Between Steps";
            // 
            // checkBoxUseScreenElement
            // 
            this.checkBoxUseScreenElement.AutoSize = true;
            this.checkBoxUseScreenElement.Location = new System.Drawing.Point(12, 41);
            this.checkBoxUseScreenElement.Name = "checkBoxUseScreenElement";
            this.checkBoxUseScreenElement.Size = new System.Drawing.Size(120, 17);
            this.checkBoxUseScreenElement.TabIndex = 10;
            this.checkBoxUseScreenElement.Text = "Use ScreenElement";
            // 
            // checkBoxPrologEpilog
            // 
            this.checkBoxPrologEpilog.AutoSize = true;
            this.checkBoxPrologEpilog.Location = new System.Drawing.Point(12, 19);
            this.checkBoxPrologEpilog.Name = "checkBoxPrologEpilog";
            this.checkBoxPrologEpilog.Size = new System.Drawing.Size(137, 17);
            this.checkBoxPrologEpilog.TabIndex = 12;
            this.checkBoxPrologEpilog.Text = "Generate Prolog/Epilog";
            // 
            // groupBoxMsaaPlayback
            // 
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonJavaScriptMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonPerlScriptMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonXMLMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonCSMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonVBMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonManagedCPPMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonVBScriptMsaaPlayback);
            this.groupBoxMsaaPlayback.Controls.Add(this.radioButtonNativeCMsaaPlayback);
            this.groupBoxMsaaPlayback.Location = new System.Drawing.Point(7, 16);
            this.groupBoxMsaaPlayback.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.groupBoxMsaaPlayback.Name = "groupBoxMsaaPlayback";
            this.groupBoxMsaaPlayback.Size = new System.Drawing.Size(430, 119);
            this.groupBoxMsaaPlayback.TabIndex = 9;
            this.groupBoxMsaaPlayback.TabStop = false;
            this.groupBoxMsaaPlayback.Text = "RPF Playback Language";
            // 
            // radioButtonJavaScriptMsaaPlayback
            // 
            this.radioButtonJavaScriptMsaaPlayback.AutoSize = true;
            this.radioButtonJavaScriptMsaaPlayback.Location = new System.Drawing.Point(190, 88);
            this.radioButtonJavaScriptMsaaPlayback.Name = "radioButtonJavaScriptMsaaPlayback";
            this.radioButtonJavaScriptMsaaPlayback.Size = new System.Drawing.Size(78, 17);
            this.radioButtonJavaScriptMsaaPlayback.TabIndex = 9;
            this.radioButtonJavaScriptMsaaPlayback.Text = "Java Script";
            this.radioButtonJavaScriptMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonJavaScriptMsaaPlayback_CheckedChanged);
            // 
            // radioButtonPerlScriptMsaaPlayback
            // 
            this.radioButtonPerlScriptMsaaPlayback.AutoSize = true;
            this.radioButtonPerlScriptMsaaPlayback.Location = new System.Drawing.Point(190, 65);
            this.radioButtonPerlScriptMsaaPlayback.Name = "radioButtonPerlScriptMsaaPlayback";
            this.radioButtonPerlScriptMsaaPlayback.Size = new System.Drawing.Size(73, 17);
            this.radioButtonPerlScriptMsaaPlayback.TabIndex = 8;
            this.radioButtonPerlScriptMsaaPlayback.Text = "Perl Script";
            this.radioButtonPerlScriptMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonPerlScriptMsaaPlayback_CheckedChanged);
            // 
            // radioButtonXMLMsaaPlayback
            // 
            this.radioButtonXMLMsaaPlayback.AutoSize = true;
            this.radioButtonXMLMsaaPlayback.Location = new System.Drawing.Point(190, 19);
            this.radioButtonXMLMsaaPlayback.Name = "radioButtonXMLMsaaPlayback";
            this.radioButtonXMLMsaaPlayback.Size = new System.Drawing.Size(47, 17);
            this.radioButtonXMLMsaaPlayback.TabIndex = 7;
            this.radioButtonXMLMsaaPlayback.Text = "XML";
            this.radioButtonXMLMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonXMLMsaaPlayback_CheckedChanged);
            // 
            // radioButtonCSMsaaPlayback
            // 
            this.radioButtonCSMsaaPlayback.AutoSize = true;
            this.radioButtonCSMsaaPlayback.Location = new System.Drawing.Point(12, 63);
            this.radioButtonCSMsaaPlayback.Name = "radioButtonCSMsaaPlayback";
            this.radioButtonCSMsaaPlayback.Size = new System.Drawing.Size(39, 17);
            this.radioButtonCSMsaaPlayback.TabIndex = 6;
            this.radioButtonCSMsaaPlayback.Text = "C#";
            this.radioButtonCSMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonCSMsaaPlayback_CheckedChanged);
            // 
            // radioButtonVBMsaaPlayback
            // 
            this.radioButtonVBMsaaPlayback.AutoSize = true;
            this.radioButtonVBMsaaPlayback.Location = new System.Drawing.Point(12, 85);
            this.radioButtonVBMsaaPlayback.Name = "radioButtonVBMsaaPlayback";
            this.radioButtonVBMsaaPlayback.Size = new System.Drawing.Size(39, 17);
            this.radioButtonVBMsaaPlayback.TabIndex = 5;
            this.radioButtonVBMsaaPlayback.Text = "VB";
            this.radioButtonVBMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonVBMsaaPlayback_CheckedChanged);
            // 
            // radioButtonManagedCPPMsaaPlayback
            // 
            this.radioButtonManagedCPPMsaaPlayback.AutoSize = true;
            this.radioButtonManagedCPPMsaaPlayback.Location = new System.Drawing.Point(12, 41);
            this.radioButtonManagedCPPMsaaPlayback.Name = "radioButtonManagedCPPMsaaPlayback";
            this.radioButtonManagedCPPMsaaPlayback.Size = new System.Drawing.Size(94, 17);
            this.radioButtonManagedCPPMsaaPlayback.TabIndex = 4;
            this.radioButtonManagedCPPMsaaPlayback.Text = "Managed CPP";
            this.radioButtonManagedCPPMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonManagedCPPMsaaPlayback_CheckedChanged);
            // 
            // radioButtonVBScriptMsaaPlayback
            // 
            this.radioButtonVBScriptMsaaPlayback.AutoSize = true;
            this.radioButtonVBScriptMsaaPlayback.Location = new System.Drawing.Point(190, 42);
            this.radioButtonVBScriptMsaaPlayback.Name = "radioButtonVBScriptMsaaPlayback";
            this.radioButtonVBScriptMsaaPlayback.Size = new System.Drawing.Size(69, 17);
            this.radioButtonVBScriptMsaaPlayback.TabIndex = 3;
            this.radioButtonVBScriptMsaaPlayback.Text = "VB Script";
            this.radioButtonVBScriptMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonVBScriptMsaaPlayback_CheckedChanged);
            // 
            // radioButtonNativeCMsaaPlayback
            // 
            this.radioButtonNativeCMsaaPlayback.AutoSize = true;
            this.radioButtonNativeCMsaaPlayback.Checked = true;
            this.radioButtonNativeCMsaaPlayback.Location = new System.Drawing.Point(12, 19);
            this.radioButtonNativeCMsaaPlayback.Name = "radioButtonNativeCMsaaPlayback";
            this.radioButtonNativeCMsaaPlayback.Size = new System.Drawing.Size(66, 17);
            this.radioButtonNativeCMsaaPlayback.TabIndex = 2;
            this.radioButtonNativeCMsaaPlayback.TabStop = true;
            this.radioButtonNativeCMsaaPlayback.Text = "Native C";
            this.radioButtonNativeCMsaaPlayback.CheckedChanged += new System.EventHandler(this.radioButtonNativeCMsaaPlayback_CheckedChanged);
            // 
            // tabPageGlobalization
            // 
            this.tabPageGlobalization.Controls.Add(this.checkBoxGeneratePSPSCode);
            this.tabPageGlobalization.Controls.Add(this.checkBoxUseEnvironmentalVariables);
            this.tabPageGlobalization.Controls.Add(this.checkBoxDumpModulesInfo);
            this.tabPageGlobalization.Controls.Add(this.groupBoxLocalResourceKeyDb);
            this.tabPageGlobalization.Controls.Add(this.statusStripGlobalization);
            this.tabPageGlobalization.Controls.Add(this.groupBoxSearchStrategy);
            this.tabPageGlobalization.Controls.Add(this.groupBoxParametersToGlobalize);
            this.tabPageGlobalization.Controls.Add(this.radioButtonDontGlobalizeCode);
            this.tabPageGlobalization.Controls.Add(this.radioButtonGlobalizeCode);
            this.tabPageGlobalization.Location = new System.Drawing.Point(4, 22);
            this.tabPageGlobalization.Name = "tabPageGlobalization";
            this.tabPageGlobalization.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGlobalization.Size = new System.Drawing.Size(460, 395);
            this.tabPageGlobalization.TabIndex = 1;
            this.tabPageGlobalization.Text = "Globalization";
            // 
            // checkBoxGeneratePSPSCode
            // 
            this.checkBoxGeneratePSPSCode.AutoSize = true;
            this.checkBoxGeneratePSPSCode.Location = new System.Drawing.Point(296, 336);
            this.checkBoxGeneratePSPSCode.Name = "checkBoxGeneratePSPSCode";
            this.checkBoxGeneratePSPSCode.Size = new System.Drawing.Size(122, 17);
            this.checkBoxGeneratePSPSCode.TabIndex = 16;
            this.checkBoxGeneratePSPSCode.Text = "Recorded on P-Loc";
            this.checkBoxGeneratePSPSCode.UseVisualStyleBackColor = true;
            // 
            // checkBoxUseEnvironmentalVariables
            // 
            this.checkBoxUseEnvironmentalVariables.AutoSize = true;
            this.checkBoxUseEnvironmentalVariables.Location = new System.Drawing.Point(296, 353);
            this.checkBoxUseEnvironmentalVariables.Name = "checkBoxUseEnvironmentalVariables";
            this.checkBoxUseEnvironmentalVariables.Size = new System.Drawing.Size(161, 17);
            this.checkBoxUseEnvironmentalVariables.TabIndex = 18;
            this.checkBoxUseEnvironmentalVariables.Text = "Use Environmental Variables";
            this.checkBoxUseEnvironmentalVariables.UseVisualStyleBackColor = true;
            // 
            // checkBoxDumpModulesInfo
            // 
            this.checkBoxDumpModulesInfo.AutoSize = true;
            this.checkBoxDumpModulesInfo.Location = new System.Drawing.Point(296, 319);
            this.checkBoxDumpModulesInfo.Name = "checkBoxDumpModulesInfo";
            this.checkBoxDumpModulesInfo.Size = new System.Drawing.Size(118, 17);
            this.checkBoxDumpModulesInfo.TabIndex = 17;
            this.checkBoxDumpModulesInfo.Text = "Dump Modules Info";
            this.checkBoxDumpModulesInfo.UseVisualStyleBackColor = true;
            // 
            // groupBoxLocalResourceKeyDb
            // 
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.labelResKeyDbInitialDir);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.textBoxResKeyDbInitialDir);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.textBoxResKeyDbEntries);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.textBoxResKeyDbMachine);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.textBoxResKeyDbCreated);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.labelResKeyDbEntries);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.labelResKeyDbMachine);
            this.groupBoxLocalResourceKeyDb.Controls.Add(this.labelResKeyDbCreated);
            this.groupBoxLocalResourceKeyDb.Location = new System.Drawing.Point(133, 7);
            this.groupBoxLocalResourceKeyDb.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
            this.groupBoxLocalResourceKeyDb.Name = "groupBoxLocalResourceKeyDb";
            this.groupBoxLocalResourceKeyDb.Size = new System.Drawing.Size(321, 102);
            this.groupBoxLocalResourceKeyDb.TabIndex = 6;
            this.groupBoxLocalResourceKeyDb.TabStop = false;
            this.groupBoxLocalResourceKeyDb.Text = "Local Resource Keys Database";
            // 
            // labelResKeyDbInitialDir
            // 
            this.labelResKeyDbInitialDir.AutoSize = true;
            this.labelResKeyDbInitialDir.Location = new System.Drawing.Point(6, 59);
            this.labelResKeyDbInitialDir.Margin = new System.Windows.Forms.Padding(3, 1, 0, 3);
            this.labelResKeyDbInitialDir.Name = "labelResKeyDbInitialDir";
            this.labelResKeyDbInitialDir.Size = new System.Drawing.Size(49, 13);
            this.labelResKeyDbInitialDir.TabIndex = 22;
            this.labelResKeyDbInitialDir.Text = "Directory";
            // 
            // textBoxResKeyDbInitialDir
            // 
            this.textBoxResKeyDbInitialDir.Location = new System.Drawing.Point(63, 56);
            this.textBoxResKeyDbInitialDir.Margin = new System.Windows.Forms.Padding(1, 3, 3, 0);
            this.textBoxResKeyDbInitialDir.Multiline = true;
            this.textBoxResKeyDbInitialDir.Name = "textBoxResKeyDbInitialDir";
            this.textBoxResKeyDbInitialDir.ReadOnly = true;
            this.textBoxResKeyDbInitialDir.Size = new System.Drawing.Size(249, 17);
            this.textBoxResKeyDbInitialDir.TabIndex = 21;
            // 
            // textBoxResKeyDbEntries
            // 
            this.textBoxResKeyDbEntries.Location = new System.Drawing.Point(63, 77);
            this.textBoxResKeyDbEntries.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.textBoxResKeyDbEntries.Multiline = true;
            this.textBoxResKeyDbEntries.Name = "textBoxResKeyDbEntries";
            this.textBoxResKeyDbEntries.ReadOnly = true;
            this.textBoxResKeyDbEntries.Size = new System.Drawing.Size(249, 17);
            this.textBoxResKeyDbEntries.TabIndex = 20;
            // 
            // textBoxResKeyDbMachine
            // 
            this.textBoxResKeyDbMachine.Location = new System.Drawing.Point(63, 35);
            this.textBoxResKeyDbMachine.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.textBoxResKeyDbMachine.Multiline = true;
            this.textBoxResKeyDbMachine.Name = "textBoxResKeyDbMachine";
            this.textBoxResKeyDbMachine.ReadOnly = true;
            this.textBoxResKeyDbMachine.Size = new System.Drawing.Size(249, 17);
            this.textBoxResKeyDbMachine.TabIndex = 4;
            // 
            // textBoxResKeyDbCreated
            // 
            this.textBoxResKeyDbCreated.Location = new System.Drawing.Point(63, 16);
            this.textBoxResKeyDbCreated.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.textBoxResKeyDbCreated.Multiline = true;
            this.textBoxResKeyDbCreated.Name = "textBoxResKeyDbCreated";
            this.textBoxResKeyDbCreated.ReadOnly = true;
            this.textBoxResKeyDbCreated.Size = new System.Drawing.Size(249, 17);
            this.textBoxResKeyDbCreated.TabIndex = 3;
            // 
            // labelResKeyDbEntries
            // 
            this.labelResKeyDbEntries.AutoSize = true;
            this.labelResKeyDbEntries.Location = new System.Drawing.Point(6, 79);
            this.labelResKeyDbEntries.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.labelResKeyDbEntries.Name = "labelResKeyDbEntries";
            this.labelResKeyDbEntries.Size = new System.Drawing.Size(39, 13);
            this.labelResKeyDbEntries.TabIndex = 2;
            this.labelResKeyDbEntries.Text = "Entries";
            // 
            // labelResKeyDbMachine
            // 
            this.labelResKeyDbMachine.AutoSize = true;
            this.labelResKeyDbMachine.Location = new System.Drawing.Point(6, 39);
            this.labelResKeyDbMachine.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.labelResKeyDbMachine.Name = "labelResKeyDbMachine";
            this.labelResKeyDbMachine.Size = new System.Drawing.Size(48, 13);
            this.labelResKeyDbMachine.TabIndex = 1;
            this.labelResKeyDbMachine.Text = "Machine";
            // 
            // labelResKeyDbCreated
            // 
            this.labelResKeyDbCreated.AutoSize = true;
            this.labelResKeyDbCreated.Location = new System.Drawing.Point(6, 19);
            this.labelResKeyDbCreated.Name = "labelResKeyDbCreated";
            this.labelResKeyDbCreated.Size = new System.Drawing.Size(44, 13);
            this.labelResKeyDbCreated.TabIndex = 0;
            this.labelResKeyDbCreated.Text = "Created";
            // 
            // statusStripGlobalization
            // 
            this.statusStripGlobalization.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.statusStripGlobalization.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStripGlobalization.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusStripPanelStatusText});
            this.statusStripGlobalization.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStripGlobalization.Location = new System.Drawing.Point(3, 370);
            this.statusStripGlobalization.Name = "statusStripGlobalization";
            this.statusStripGlobalization.Padding = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.statusStripGlobalization.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStripGlobalization.Size = new System.Drawing.Size(52, 22);
            this.statusStripGlobalization.SizingGrip = false;
            this.statusStripGlobalization.TabIndex = 5;
            this.statusStripGlobalization.Text = "statusStrip";
            // 
            // statusStripPanelStatusText
            // 
            this.statusStripPanelStatusText.ForeColor = System.Drawing.Color.Blue;
            this.statusStripPanelStatusText.Name = "statusStripPanelStatusText";
            this.statusStripPanelStatusText.Size = new System.Drawing.Size(38, 17);
            this.statusStripPanelStatusText.Text = "Ready";
            // 
            // groupBoxSearchStrategy
            // 
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxBAMLType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxManagedCTMType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxVersionType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxRememberSearchDirectory);
            this.groupBoxSearchStrategy.Controls.Add(this.radioButtonInLCXFiles);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxXMLType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSearchInRemoteSQLDatabase);
            this.groupBoxSearchStrategy.Controls.Add(this.labelUseTab);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSearchInLocalDatabase);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxOfficeStringType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxMessageType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxNativeMenuType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxCTMENUType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSDMDialogItemType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSDMDialogType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxDialogItemType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxDialogType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxStringType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxMSIType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxINFType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxHTMType);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxManagedType);
            this.groupBoxSearchStrategy.Controls.Add(this.radioButtonBinaries);
            this.groupBoxSearchStrategy.Controls.Add(this.textBoxSearchDirectory);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSearchInDirectory);
            this.groupBoxSearchStrategy.Controls.Add(this.checkBoxSearchInModules);
            this.groupBoxSearchStrategy.Location = new System.Drawing.Point(9, 114);
            this.groupBoxSearchStrategy.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.groupBoxSearchStrategy.Name = "groupBoxSearchStrategy";
            this.groupBoxSearchStrategy.Size = new System.Drawing.Size(445, 198);
            this.groupBoxSearchStrategy.TabIndex = 3;
            this.groupBoxSearchStrategy.TabStop = false;
            this.groupBoxSearchStrategy.Text = "Search strategy";
            // 
            // checkBoxManagedCTMType
            // 
            this.checkBoxManagedCTMType.AutoSize = true;
            this.checkBoxManagedCTMType.Checked = true;
            this.checkBoxManagedCTMType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxManagedCTMType.Location = new System.Drawing.Point(242, 176);
            this.checkBoxManagedCTMType.Name = "checkBoxManagedCTMType";
            this.checkBoxManagedCTMType.Size = new System.Drawing.Size(118, 17);
            this.checkBoxManagedCTMType.TabIndex = 25;
            this.checkBoxManagedCTMType.Text = "Managed CT Menu";
            this.checkBoxManagedCTMType.UseVisualStyleBackColor = false;
            // 
            // checkBoxVersionType
            // 
            this.checkBoxVersionType.AutoSize = true;
            this.checkBoxVersionType.Checked = true;
            this.checkBoxVersionType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxVersionType.Location = new System.Drawing.Point(153, 176);
            this.checkBoxVersionType.Name = "checkBoxVersionType";
            this.checkBoxVersionType.Size = new System.Drawing.Size(61, 17);
            this.checkBoxVersionType.TabIndex = 24;
            this.checkBoxVersionType.Text = "Version";
            this.checkBoxVersionType.UseVisualStyleBackColor = false;
            // 
            // checkBoxRememberSearchDirectory
            // 
            this.checkBoxRememberSearchDirectory.AutoSize = true;
            this.checkBoxRememberSearchDirectory.Location = new System.Drawing.Point(347, 52);
            this.checkBoxRememberSearchDirectory.Name = "checkBoxRememberSearchDirectory";
            this.checkBoxRememberSearchDirectory.Size = new System.Drawing.Size(80, 30);
            this.checkBoxRememberSearchDirectory.TabIndex = 23;
            this.checkBoxRememberSearchDirectory.Text = "Remember \r\nDirectory";
            this.checkBoxRememberSearchDirectory.UseVisualStyleBackColor = true;
            // 
            // radioButtonInLCXFiles
            // 
            this.radioButtonInLCXFiles.AutoSize = true;
            this.radioButtonInLCXFiles.Enabled = false;
            this.radioButtonInLCXFiles.Location = new System.Drawing.Point(83, 62);
            this.radioButtonInLCXFiles.Name = "radioButtonInLCXFiles";
            this.radioButtonInLCXFiles.Size = new System.Drawing.Size(81, 17);
            this.radioButtonInLCXFiles.TabIndex = 22;
            this.radioButtonInLCXFiles.TabStop = true;
            this.radioButtonInLCXFiles.Text = "In LCX Files";
            this.radioButtonInLCXFiles.UseVisualStyleBackColor = true;
            // 
            // checkBoxXMLType
            // 
            this.checkBoxXMLType.Checked = true;
            this.checkBoxXMLType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxXMLType.Location = new System.Drawing.Point(10, 176);
            this.checkBoxXMLType.Margin = new System.Windows.Forms.Padding(3, 1, 1, 2);
            this.checkBoxXMLType.Name = "checkBoxXMLType";
            this.checkBoxXMLType.Size = new System.Drawing.Size(48, 17);
            this.checkBoxXMLType.TabIndex = 10;
            this.checkBoxXMLType.Text = "XML";
            // 
            // checkBoxSearchInRemoteSQLDatabase
            // 
            this.checkBoxSearchInRemoteSQLDatabase.AutoSize = true;
            this.checkBoxSearchInRemoteSQLDatabase.Enabled = false;
            this.checkBoxSearchInRemoteSQLDatabase.Location = new System.Drawing.Point(170, 36);
            this.checkBoxSearchInRemoteSQLDatabase.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.checkBoxSearchInRemoteSQLDatabase.Name = "checkBoxSearchInRemoteSQLDatabase";
            this.checkBoxSearchInRemoteSQLDatabase.Size = new System.Drawing.Size(184, 17);
            this.checkBoxSearchInRemoteSQLDatabase.TabIndex = 21;
            this.checkBoxSearchInRemoteSQLDatabase.Text = "Search in Remote SQL Database";
            // 
            // labelUseTab
            // 
            this.labelUseTab.AutoSize = true;
            this.labelUseTab.ForeColor = System.Drawing.Color.Blue;
            this.labelUseTab.Location = new System.Drawing.Point(167, 64);
            this.labelUseTab.Name = "labelUseTab";
            this.labelUseTab.Size = new System.Drawing.Size(166, 13);
            this.labelUseTab.TabIndex = 20;
            this.labelUseTab.Text = "Use Tab for statement completion";
            // 
            // checkBoxSearchInLocalDatabase
            // 
            this.checkBoxSearchInLocalDatabase.AutoSize = true;
            this.checkBoxSearchInLocalDatabase.Checked = true;
            this.checkBoxSearchInLocalDatabase.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSearchInLocalDatabase.Location = new System.Drawing.Point(170, 18);
            this.checkBoxSearchInLocalDatabase.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.checkBoxSearchInLocalDatabase.Name = "checkBoxSearchInLocalDatabase";
            this.checkBoxSearchInLocalDatabase.Size = new System.Drawing.Size(147, 17);
            this.checkBoxSearchInLocalDatabase.TabIndex = 19;
            this.checkBoxSearchInLocalDatabase.Text = "Search in Local database";
            // 
            // checkBoxOfficeStringType
            // 
            this.checkBoxOfficeStringType.AutoSize = true;
            this.checkBoxOfficeStringType.Checked = true;
            this.checkBoxOfficeStringType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxOfficeStringType.Location = new System.Drawing.Point(242, 156);
            this.checkBoxOfficeStringType.Name = "checkBoxOfficeStringType";
            this.checkBoxOfficeStringType.Size = new System.Drawing.Size(84, 17);
            this.checkBoxOfficeStringType.TabIndex = 18;
            this.checkBoxOfficeStringType.Text = "Office String";
            // 
            // checkBoxMessageType
            // 
            this.checkBoxMessageType.AutoSize = true;
            this.checkBoxMessageType.Checked = true;
            this.checkBoxMessageType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMessageType.Location = new System.Drawing.Point(153, 156);
            this.checkBoxMessageType.Name = "checkBoxMessageType";
            this.checkBoxMessageType.Size = new System.Drawing.Size(69, 17);
            this.checkBoxMessageType.TabIndex = 17;
            this.checkBoxMessageType.Text = "Message";
            // 
            // checkBoxNativeMenuType
            // 
            this.checkBoxNativeMenuType.AutoSize = true;
            this.checkBoxNativeMenuType.Checked = true;
            this.checkBoxNativeMenuType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNativeMenuType.Location = new System.Drawing.Point(153, 136);
            this.checkBoxNativeMenuType.Name = "checkBoxNativeMenuType";
            this.checkBoxNativeMenuType.Size = new System.Drawing.Size(87, 17);
            this.checkBoxNativeMenuType.TabIndex = 16;
            this.checkBoxNativeMenuType.Text = "Native Menu";
            // 
            // checkBoxCTMENUType
            // 
            this.checkBoxCTMENUType.AutoSize = true;
            this.checkBoxCTMENUType.Checked = true;
            this.checkBoxCTMENUType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCTMENUType.Location = new System.Drawing.Point(153, 116);
            this.checkBoxCTMENUType.Name = "checkBoxCTMENUType";
            this.checkBoxCTMENUType.Size = new System.Drawing.Size(70, 17);
            this.checkBoxCTMENUType.TabIndex = 15;
            this.checkBoxCTMENUType.Text = "CT Menu";
            // 
            // checkBoxSDMDialogItemType
            // 
            this.checkBoxSDMDialogItemType.AutoSize = true;
            this.checkBoxSDMDialogItemType.Checked = true;
            this.checkBoxSDMDialogItemType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSDMDialogItemType.Location = new System.Drawing.Point(242, 136);
            this.checkBoxSDMDialogItemType.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.checkBoxSDMDialogItemType.Name = "checkBoxSDMDialogItemType";
            this.checkBoxSDMDialogItemType.Size = new System.Drawing.Size(106, 17);
            this.checkBoxSDMDialogItemType.TabIndex = 14;
            this.checkBoxSDMDialogItemType.Text = "SDM Dialog Item";
            // 
            // checkBoxSDMDialogType
            // 
            this.checkBoxSDMDialogType.AutoSize = true;
            this.checkBoxSDMDialogType.Checked = true;
            this.checkBoxSDMDialogType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSDMDialogType.Location = new System.Drawing.Point(242, 116);
            this.checkBoxSDMDialogType.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.checkBoxSDMDialogType.Name = "checkBoxSDMDialogType";
            this.checkBoxSDMDialogType.Size = new System.Drawing.Size(83, 17);
            this.checkBoxSDMDialogType.TabIndex = 13;
            this.checkBoxSDMDialogType.Text = "SDM Dialog";
            // 
            // checkBoxDialogItemType
            // 
            this.checkBoxDialogItemType.AutoSize = true;
            this.checkBoxDialogItemType.Checked = true;
            this.checkBoxDialogItemType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDialogItemType.Location = new System.Drawing.Point(66, 176);
            this.checkBoxDialogItemType.Margin = new System.Windows.Forms.Padding(1, 3, 3, 1);
            this.checkBoxDialogItemType.Name = "checkBoxDialogItemType";
            this.checkBoxDialogItemType.Size = new System.Drawing.Size(79, 17);
            this.checkBoxDialogItemType.TabIndex = 12;
            this.checkBoxDialogItemType.Text = "Dialog Item";
            // 
            // checkBoxDialogType
            // 
            this.checkBoxDialogType.AutoSize = true;
            this.checkBoxDialogType.Checked = true;
            this.checkBoxDialogType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDialogType.Location = new System.Drawing.Point(66, 156);
            this.checkBoxDialogType.Name = "checkBoxDialogType";
            this.checkBoxDialogType.Size = new System.Drawing.Size(56, 17);
            this.checkBoxDialogType.TabIndex = 11;
            this.checkBoxDialogType.Text = "Dialog";
            // 
            // checkBoxStringType
            // 
            this.checkBoxStringType.AutoSize = true;
            this.checkBoxStringType.Checked = true;
            this.checkBoxStringType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxStringType.Location = new System.Drawing.Point(66, 136);
            this.checkBoxStringType.Name = "checkBoxStringType";
            this.checkBoxStringType.Size = new System.Drawing.Size(53, 17);
            this.checkBoxStringType.TabIndex = 10;
            this.checkBoxStringType.Text = "String";
            // 
            // checkBoxMSIType
            // 
            this.checkBoxMSIType.Checked = true;
            this.checkBoxMSIType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMSIType.Location = new System.Drawing.Point(10, 156);
            this.checkBoxMSIType.Margin = new System.Windows.Forms.Padding(3, 1, 1, 2);
            this.checkBoxMSIType.Name = "checkBoxMSIType";
            this.checkBoxMSIType.Size = new System.Drawing.Size(48, 17);
            this.checkBoxMSIType.TabIndex = 9;
            this.checkBoxMSIType.Text = "MSI";
            // 
            // checkBoxINFType
            // 
            this.checkBoxINFType.AutoSize = true;
            this.checkBoxINFType.Checked = true;
            this.checkBoxINFType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxINFType.Location = new System.Drawing.Point(10, 136);
            this.checkBoxINFType.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.checkBoxINFType.Name = "checkBoxINFType";
            this.checkBoxINFType.Size = new System.Drawing.Size(43, 17);
            this.checkBoxINFType.TabIndex = 8;
            this.checkBoxINFType.Text = "INF";
            // 
            // checkBoxHTMType
            // 
            this.checkBoxHTMType.AutoSize = true;
            this.checkBoxHTMType.Checked = true;
            this.checkBoxHTMType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHTMType.Location = new System.Drawing.Point(10, 116);
            this.checkBoxHTMType.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.checkBoxHTMType.Name = "checkBoxHTMType";
            this.checkBoxHTMType.Size = new System.Drawing.Size(50, 17);
            this.checkBoxHTMType.TabIndex = 7;
            this.checkBoxHTMType.Text = "HTM";
            // 
            // checkBoxManagedType
            // 
            this.checkBoxManagedType.AutoSize = true;
            this.checkBoxManagedType.Checked = true;
            this.checkBoxManagedType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxManagedType.Location = new System.Drawing.Point(66, 116);
            this.checkBoxManagedType.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.checkBoxManagedType.Name = "checkBoxManagedType";
            this.checkBoxManagedType.Size = new System.Drawing.Size(71, 17);
            this.checkBoxManagedType.TabIndex = 6;
            this.checkBoxManagedType.Text = "Managed";
            // 
            // radioButtonBinaries
            // 
            this.radioButtonBinaries.Checked = true;
            this.radioButtonBinaries.Location = new System.Drawing.Point(8, 58);
            this.radioButtonBinaries.Margin = new System.Windows.Forms.Padding(3, 0, 2, 3);
            this.radioButtonBinaries.Name = "radioButtonBinaries";
            this.radioButtonBinaries.Size = new System.Drawing.Size(76, 24);
            this.radioButtonBinaries.TabIndex = 3;
            this.radioButtonBinaries.TabStop = true;
            this.radioButtonBinaries.Text = "In Binaries";
            // 
            // textBoxSearchDirectory
            // 
            this.textBoxSearchDirectory.AcceptsTab = true;
            this.textBoxSearchDirectory.Location = new System.Drawing.Point(8, 90);
            this.textBoxSearchDirectory.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.textBoxSearchDirectory.Multiline = true;
            this.textBoxSearchDirectory.Name = "textBoxSearchDirectory";
            this.textBoxSearchDirectory.Size = new System.Drawing.Size(419, 20);
            this.textBoxSearchDirectory.TabIndex = 2;
            this.textBoxSearchDirectory.WordWrap = false;
            // 
            // checkBoxSearchInDirectory
            // 
            this.checkBoxSearchInDirectory.Checked = true;
            this.checkBoxSearchInDirectory.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSearchInDirectory.Location = new System.Drawing.Point(8, 36);
            this.checkBoxSearchInDirectory.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.checkBoxSearchInDirectory.Name = "checkBoxSearchInDirectory";
            this.checkBoxSearchInDirectory.Size = new System.Drawing.Size(117, 24);
            this.checkBoxSearchInDirectory.TabIndex = 1;
            this.checkBoxSearchInDirectory.Text = "Search in directory";
            this.checkBoxSearchInDirectory.CheckedChanged += new System.EventHandler(this.checkBoxSearchInDirectory_CheckedChanged);
            // 
            // checkBoxSearchInModules
            // 
            this.checkBoxSearchInModules.Checked = true;
            this.checkBoxSearchInModules.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSearchInModules.Location = new System.Drawing.Point(8, 18);
            this.checkBoxSearchInModules.Margin = new System.Windows.Forms.Padding(3, 1, 2, 2);
            this.checkBoxSearchInModules.Name = "checkBoxSearchInModules";
            this.checkBoxSearchInModules.Size = new System.Drawing.Size(143, 24);
            this.checkBoxSearchInModules.TabIndex = 0;
            this.checkBoxSearchInModules.Text = "Search in modules";
            // 
            // groupBoxParametersToGlobalize
            // 
            this.groupBoxParametersToGlobalize.Controls.Add(this.checkBoxGlobalizeClassNames);
            this.groupBoxParametersToGlobalize.Controls.Add(this.checkBoxGlobalizeNames);
            this.groupBoxParametersToGlobalize.Location = new System.Drawing.Point(9, 313);
            this.groupBoxParametersToGlobalize.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.groupBoxParametersToGlobalize.Name = "groupBoxParametersToGlobalize";
            this.groupBoxParametersToGlobalize.Size = new System.Drawing.Size(281, 58);
            this.groupBoxParametersToGlobalize.TabIndex = 4;
            this.groupBoxParametersToGlobalize.TabStop = false;
            this.groupBoxParametersToGlobalize.Text = "Parameters to globalize";
            // 
            // checkBoxGlobalizeClassNames
            // 
            this.checkBoxGlobalizeClassNames.Location = new System.Drawing.Point(130, 22);
            this.checkBoxGlobalizeClassNames.Name = "checkBoxGlobalizeClassNames";
            this.checkBoxGlobalizeClassNames.Size = new System.Drawing.Size(145, 24);
            this.checkBoxGlobalizeClassNames.TabIndex = 1;
            this.checkBoxGlobalizeClassNames.Text = "Globalize Class Names";
            // 
            // checkBoxGlobalizeNames
            // 
            this.checkBoxGlobalizeNames.Checked = true;
            this.checkBoxGlobalizeNames.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxGlobalizeNames.Location = new System.Drawing.Point(10, 22);
            this.checkBoxGlobalizeNames.Name = "checkBoxGlobalizeNames";
            this.checkBoxGlobalizeNames.Size = new System.Drawing.Size(114, 24);
            this.checkBoxGlobalizeNames.TabIndex = 0;
            this.checkBoxGlobalizeNames.Text = "Globalize Names";
            this.checkBoxGlobalizeNames.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // radioButtonDontGlobalizeCode
            // 
            this.radioButtonDontGlobalizeCode.Checked = true;
            this.radioButtonDontGlobalizeCode.Location = new System.Drawing.Point(9, 7);
            this.radioButtonDontGlobalizeCode.Name = "radioButtonDontGlobalizeCode";
            this.radioButtonDontGlobalizeCode.Size = new System.Drawing.Size(124, 24);
            this.radioButtonDontGlobalizeCode.TabIndex = 1;
            this.radioButtonDontGlobalizeCode.TabStop = true;
            this.radioButtonDontGlobalizeCode.Text = "Don\'t globalize code";
            this.radioButtonDontGlobalizeCode.CheckedChanged += new System.EventHandler(this.radioButtonDontGlobalizeCode_CheckedChanged);
            // 
            // radioButtonGlobalizeCode
            // 
            this.radioButtonGlobalizeCode.Location = new System.Drawing.Point(9, 33);
            this.radioButtonGlobalizeCode.Name = "radioButtonGlobalizeCode";
            this.radioButtonGlobalizeCode.Size = new System.Drawing.Size(98, 24);
            this.radioButtonGlobalizeCode.TabIndex = 2;
            this.radioButtonGlobalizeCode.Text = "Globalize code";
            this.radioButtonGlobalizeCode.CheckedChanged += new System.EventHandler(this.radioButtonGlobalizeCode_CheckedChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancel.Location = new System.Drawing.Point(264, 441);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // checkBoxBAMLType
            // 
            this.checkBoxBAMLType.AutoSize = true;
            this.checkBoxBAMLType.Checked = true;
            this.checkBoxBAMLType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBAMLType.Location = new System.Drawing.Point(359, 116);
            this.checkBoxBAMLType.Name = "checkBoxBAMLType";
            this.checkBoxBAMLType.Size = new System.Drawing.Size(55, 17);
            this.checkBoxBAMLType.TabIndex = 26;
            this.checkBoxBAMLType.Text = "BAML";
            this.checkBoxBAMLType.UseVisualStyleBackColor = true;
            // 
            // UICodeGlobalizerForm
            // 
            this.ClientSize = new System.Drawing.Size(484, 476);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.tabControlGeneratorProperties);
            this.Controls.Add(this.buttonGenerateCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "UICodeGlobalizerForm";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.Text = "RPF Native Code Generator Properties (Smart Globalizer Version 4.1)";
            this.tabControlGeneratorProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.groupBoxQueryIdGeneration.ResumeLayout(false);
            this.groupBoxQueryIdGeneration.PerformLayout();
            this.groupBoxAdditionalOptions.ResumeLayout(false);
            this.groupBoxAdditionalOptions.PerformLayout();
            this.groupBoxMsaaPlayback.ResumeLayout(false);
            this.groupBoxMsaaPlayback.PerformLayout();
            this.tabPageGlobalization.ResumeLayout(false);
            this.tabPageGlobalization.PerformLayout();
            this.groupBoxLocalResourceKeyDb.ResumeLayout(false);
            this.groupBoxLocalResourceKeyDb.PerformLayout();
            this.statusStripGlobalization.ResumeLayout(false);
            this.statusStripGlobalization.PerformLayout();
            this.groupBoxSearchStrategy.ResumeLayout(false);
            this.groupBoxSearchStrategy.PerformLayout();
            this.groupBoxParametersToGlobalize.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs on the UI thread. It copies the control states into _codeGeneratorOptions and the
        /// generator, then starts a worker thread. Tag placement and playback format are read
        /// later, on that worker.
        /// </summary>
        private void buttonGenerateCode_Click(object sender, EventArgs e)
        {
            //
            // Generic
            //
            List<string> tags = new List<string>();
            // Both boxes checked gives ["ClassName", "Name", "AccessibleName"]; neither checked
            // gives an empty list, not null.
            if (checkBoxGlobalizeClassNames.Checked)
            {
                tags.Add("ClassName");
            }
            if (checkBoxGlobalizeNames.Checked)
            {
                tags.Add("Name");
                tags.Add("AccessibleName");
            }
            _nativeCodeGen.ParametersToGlobalize = tags;

            _codeGeneratorOptions.UseScreenElement = checkBoxUseScreenElement.Checked;
            _codeGeneratorOptions.GeneratePrologEpilog = checkBoxPrologEpilog.Checked;
            _codeGeneratorOptions.PreserveDelays = checkBoxPreserveDelays.Checked;
            _codeGeneratorOptions.GenerateSendKeys = checkBoxSendKeys.Checked;
            // QueryIds-only mode hides the QueryId group, so the separate region is forced on
            // instead of read from the hidden box.
            if (NativeCodeGenerator.QueryIdsOnly)
            {
                _codeGeneratorOptions.GenerateQidsInSeparateRegion = true;
            }
            else
            {
                _codeGeneratorOptions.GenerateQidsInSeparateRegion = this.checkBoxGenerateQIdsInSeparateRegion.Checked;
            }
            _codeGeneratorOptions.GenerateDefineQIdForNative = this.checkBoxGenerateasDefine.Checked;

            // The P-Loc box is enabled only while Globalize code is selected, so with Don't
            // globalize the stored PlocStyle is left unchanged rather than reset to Normal.
            if (checkBoxGeneratePSPSCode.Enabled)
            {
                _codeGeneratorOptions.PlocStyle = checkBoxGeneratePSPSCode.Checked ? PlocStyles.Classic : PlocStyles.Normal;
            }
            _codeGeneratorOptions.DumpModulesInfo = checkBoxDumpModulesInfo.Checked;
            if (checkBoxUseEnvironmentalVariables.Enabled)
            {
                _codeGeneratorOptions.UseEnvironmentalVariables = checkBoxUseEnvironmentalVariables.Checked;
            }

            _codeGeneratorOptions.GenerateGlobalizedCode = radioButtonGlobalizeCode.Checked; // always want to regenerate for user's choice

            _codeGeneratorOptions.RememberSearchDirectory = checkBoxRememberSearchDirectory.Checked;
            // Stores the text box's _actualPath field, not its Text property.
            _codeGeneratorOptions.SearchDirectory = this.textBoxSearchDirectory._actualPath;
            //
            // Set resource types
            //
            int resType = 0;
            // Adds the numeric value of each checked flag. With distinct single-bit flags, the sum
            // equals their bitwise OR. With no box checked, the result is 0.
            resType += (this.checkBoxManagedType.Checked ? (int)ResourceTypes.Managed : 0);
            resType += (this.checkBoxHTMType.Checked ? (int)ResourceTypes.Html : 0);
            resType += (this.checkBoxINFType.Checked ? (int)ResourceTypes.Inf : 0);
            resType += (this.checkBoxMSIType.Checked ? (int)ResourceTypes.Msi : 0);
            resType += (this.checkBoxStringType.Checked ? (int)ResourceTypes.String : 0);
            resType += (this.checkBoxDialogType.Checked ? (int)ResourceTypes.Dialog : 0);
            resType += (this.checkBoxDialogItemType.Checked ? (int)ResourceTypes.DialogItem : 0);
            resType += (this.checkBoxCTMENUType.Checked ? (int)ResourceTypes.CTMenu : 0);
            resType += (this.checkBoxNativeMenuType.Checked ? (int)ResourceTypes.NativeMenu : 0);
            resType += (this.checkBoxMessageType.Checked ? (int)ResourceTypes.MessageString : 0);
            resType += (this.checkBoxSDMDialogType.Checked ? (int)ResourceTypes.SdmDialog : 0);
            resType += (this.checkBoxSDMDialogItemType.Checked ? (int)ResourceTypes.SdmDialogItem : 0);
            resType += (this.checkBoxOfficeStringType.Checked ? (int)ResourceTypes.OfficeString : 0);
            resType += (this.checkBoxXMLType.Checked ? (int)ResourceTypes.Xml : 0);
            resType += (this.checkBoxManagedCTMType.Checked ? (int)ResourceTypes.ManagedCTMenu : 0);
            resType += (this.checkBoxVersionType.Checked ? (int)ResourceTypes.Version : 0);
            resType += (this.checkBoxBAMLType.Checked ? (int)ResourceTypes.Baml : 0);
            _codeGeneratorOptions.ResourceType = (ResourceTypes)resType;
            //
            // Set search strategies
            //
            int strategies = 0;
            // Search strategies are built by the same summing, giving 0 when no strategy box is
            // checked.
            strategies += (this.checkBoxSearchInDirectory.Checked ? (int)SearchStrategies.InDirectory : 0);
            strategies += (this.checkBoxSearchInModules.Checked ? (int)SearchStrategies.InLoadedModules : 0);
            strategies += (this.checkBoxSearchInLocalDatabase.Checked ? (int)SearchStrategies.InLocalDatabase : 0);
            _codeGeneratorOptions.SearchStrategy = (SearchStrategies)strategies;
            // The options are assigned back before the worker starts, so GenerateCodeInternal sees
            // them. The worker then sets CodeFormat and tag placement on the same object.
            _nativeCodeGen.GeneratorOptions = _codeGeneratorOptions;
            // The thread reference is replaced on each click, so Cancel can abort only the latest
            // worker.
            _codeGenerationThread = new Thread(new ThreadStart(this.CodeGenerationThreadThread));
            _codeGenerationThread.Start();
        }

        /// <summary>
        /// The worker body. It disables Generate Code, chooses between file globalization and step
        /// generation, and passes the search text box and status strip to the globalizer. A
        /// non-empty result produces a message box. The button is then re-enabled and, unless
        /// Cancel ran, the info thread is aborted and the form closed through Invoke.
        /// </summary>
        private void CodeGenerationThreadThread()
        {
            string message = "";
            buttonGenerateCode.EnableControl(false);
            // The file branch skips format and tag selection, so CodeFormat and
            // PlacementOfTagForQId keep the values they had before this click.
            if (_globalizeCodeFromFile)
            {
                // set the UI info in the globalizer
                if (_nativeCodeGen._codeGlobalizer != null)
                {
                    _nativeCodeGen._codeGlobalizer.SearchDirectoryTextBox = this.textBoxSearchDirectory;
                    _nativeCodeGen._codeGlobalizer.GlobalizationStatusStrip = this.statusStripGlobalization;
                }

                _generatedCode = _nativeCodeGen.GlobalizeCodeFromFileInternal();
            }
            else
            {
                //
                // Set tab generic info
                //
                if (radioButtonDontGenerateTag.Checked)
                {
                    // The three tag tests are independent ifs. The radios share one group box, so
                    // at most one normally matches, and if none is checked the previous placement
                    // is kept.
                    _codeGeneratorOptions.PlacementOfTagForQId = GenerateTagForQidOptions.None;
                }
                if (radioButtonGenerateTagInComment.Checked)
                {
                    _codeGeneratorOptions.PlacementOfTagForQId = GenerateTagForQidOptions.InComment;
                }
                if (radioButtonGenerateTagInConstructor.Checked)
                {
                    _codeGeneratorOptions.PlacementOfTagForQId = GenerateTagForQidOptions.InConstructor;
                }

                // The first checked language wins. message only forms the message box caption. If
                // no radio is checked, CodeFormat stays unchanged and the caption ends in "Native
                // Code Generator - ".
                if (radioButtonNativeCMsaaPlayback.Checked)
                {
                    _codeGeneratorOptions.CodeFormat = CodeFormat.NativeCppMsaaPlayback;
                    message = "Native CPP for Msaa Playback";
                }
                else
                    if (radioButtonManagedCPPMsaaPlayback.Checked)
                    {
                        _codeGeneratorOptions.CodeFormat = CodeFormat.ManagedCppMsaaPlayback;
                        message = "Managed CPP for Msaa Playback";
                    }
                    else
                        if (radioButtonVBScriptMsaaPlayback.Checked)
                        {
                            _codeGeneratorOptions.CodeFormat = CodeFormat.VBScriptMsaaPlayback;
                            message = "VB Script for Msaa Playback";
                        }
                        else
                            if (radioButtonPerlScriptMsaaPlayback.Checked)
                            {
                                _codeGeneratorOptions.CodeFormat = CodeFormat.PerlScriptMsaaPlayback;
                                message = "Perl Script for Msaa Playback";
                            }
                            else
                                if (radioButtonJavaScriptMsaaPlayback.Checked)
                                {
                                    _codeGeneratorOptions.CodeFormat = CodeFormat.JavaScriptMsaaPlayback;
                                    message = "Java Script for Msaa Playback";
                                }
                                else
                                    if (radioButtonCSMsaaPlayback.Checked)
                                    {
                                        _codeGeneratorOptions.CodeFormat = CodeFormat.CSMsaaPlayback;
                                        message = "C# for Msaa Playback";
                                    }
                                    else
                                        if (radioButtonVBMsaaPlayback.Checked)
                                        {
                                            _codeGeneratorOptions.CodeFormat = CodeFormat.VBMsaaPlayback;
                                            message = "VB for Msaa Playback";
                                        }
                                        else
                                            if (radioButtonXMLMsaaPlayback.Checked)
                                            {
                                                _codeGeneratorOptions.CodeFormat = CodeFormat.XmlMsaaPlayback;
                                                message = "XML for Msaa Playback";
                                            }

                if (_nativeCodeGen._codeGlobalizer != null)
                {
                    // Only the step-generation branch passes the chosen format to the globalizer.
                    _nativeCodeGen._codeGlobalizer._codeFormat = _codeGeneratorOptions.CodeFormat;
                    _nativeCodeGen._codeGlobalizer.SearchDirectoryTextBox = this.textBoxSearchDirectory;
                    _nativeCodeGen._codeGlobalizer.GlobalizationStatusStrip = this.statusStripGlobalization;
                }
                _generatedCode = _nativeCodeGen.GenerateCodeInternal();
            }
            // A null or empty result skips the message box, but the form is still re-enabled and
            // closed below.
            if (_generatedCode != null && _generatedCode.Length > 0)
            {
                // Each message says the result was placed on the clipboard. This method does not
                // write the clipboard itself.
                if (NativeCodeGenerator.QueryIdsOnly)
                {
                    MessageBox.Show("QueryIds have been generated and placed into clipboard.\r\nYou can paste it in a source code/text editor now",
                    "Native Code Generator - " + message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                else
                {
                    MessageBox.Show("The code has been generated and placed into clipboard.\r\nYou can paste it in a source code/text editor now",
                    "Native Code Generator - " + message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            buttonGenerateCode.EnableControl(true);
            // False after Cancel, so a worker that returns late does not abort threads or invoke
            // Close on the closed form.
            if (this._dialogValid)
            {
                if (_setResourceKeysDatabaseInfoThread != null)
                {
                    _setResourceKeysDatabaseInfoThread.Abort();
                }
                // Close must run on the UI thread, so it is marshalled through Invoke and blocks
                // this worker until the form has closed.
                this.Invoke(new CloseDelegate(this.Close));
            }
        }

        /// <summary>
        /// Stops work in order: resource fetching is disabled first, then the generation thread is
        /// aborted. The globalizer's basic-loaded flag is reset only when a generation thread
        /// existed. Then the info thread is aborted, the form closed and the dialog marked invalid
        /// for any worker still finishing.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (_nativeCodeGen._codeGlobalizer != null)
            {
                _nativeCodeGen._codeGlobalizer.EnableFetchResources(false);
            }
            if (_codeGenerationThread != null)
            {
                _codeGenerationThread.Abort();
                if (_nativeCodeGen._codeGlobalizer != null)
                {
                    _nativeCodeGen._codeGlobalizer._resourceManagerBasicLoaded = false; // easiest way to force it to reload and initialize
                }
            }
            if (_setResourceKeysDatabaseInfoThread != null)
            {
                _setResourceKeysDatabaseInfoThread.Abort();
            }
            Close();
            _dialogValid = false;
        }

        #endregion

        #region SelectedIndexChanged
        /// <summary>
        /// Runs when the selected tab changes, not when the language radio changes. For Native C,
        /// VB Script or Java Script, 12 of the 17 resource-type boxes are cleared and disabled.
        /// String, Dialog, Dialog Item, CT Menu and Native Menu are left as they are. Other
        /// languages re-enable the 12 boxes but do not re-check them.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.radioButtonNativeCMsaaPlayback.Checked ||
                this.radioButtonVBScriptMsaaPlayback.Checked ||
                this.radioButtonJavaScriptMsaaPlayback.Checked)
            {
                this.checkBoxManagedType.Enabled = false;
                this.checkBoxManagedType.Checked = false;
                this.checkBoxHTMType.Enabled = false;
                this.checkBoxHTMType.Checked = false;
                this.checkBoxINFType.Enabled = false;
                this.checkBoxINFType.Checked = false;
                this.checkBoxMSIType.Enabled = false;
                this.checkBoxMSIType.Checked = false;
                this.checkBoxMessageType.Enabled = false;
                this.checkBoxMessageType.Checked = false;
                this.checkBoxSDMDialogType.Enabled = false;
                this.checkBoxSDMDialogType.Checked = false;
                this.checkBoxSDMDialogItemType.Enabled = false;
                this.checkBoxSDMDialogItemType.Checked = false;
                this.checkBoxOfficeStringType.Enabled = false;
                this.checkBoxOfficeStringType.Checked = false;
                this.checkBoxXMLType.Enabled = false;
                this.checkBoxXMLType.Checked = false;
                this.checkBoxManagedCTMType.Enabled = false;
                this.checkBoxManagedCTMType.Checked = false;
                this.checkBoxVersionType.Enabled = false;
                this.checkBoxVersionType.Checked = false;
                this.checkBoxBAMLType.Enabled = false;
                this.checkBoxBAMLType.Checked = false;
            }
            else
            {
                this.checkBoxManagedType.Enabled = true;
                this.checkBoxHTMType.Enabled = true;
                this.checkBoxINFType.Enabled = true;
                this.checkBoxMSIType.Enabled = true;
                this.checkBoxMessageType.Enabled = true;
                this.checkBoxSDMDialogType.Enabled = true;
                this.checkBoxSDMDialogItemType.Enabled = true;
                this.checkBoxOfficeStringType.Enabled = true;
                this.checkBoxXMLType.Enabled = true;
                this.checkBoxManagedCTMType.Enabled = true;
                this.checkBoxVersionType.Enabled = true;
                this.checkBoxBAMLType.Enabled = true;
            }

            // Perl forces Don't globalize and locks both radios, like
            // radioButtonPerlScriptMsaaPlayback_CheckedChanged. Re-enabling for other languages
            // leaves the current selection as it is.
            if (this.radioButtonPerlScriptMsaaPlayback.Checked)
            {
                this.radioButtonDontGlobalizeCode.Checked = true;
                this.radioButtonDontGlobalizeCode.Enabled = false;
                this.radioButtonGlobalizeCode.Enabled = false;
            }
            else
            {
                this.radioButtonDontGlobalizeCode.Enabled = true;
                this.radioButtonGlobalizeCode.Enabled = true;
            }
        }
        #endregion

        #region CheckedChanged

        /// <summary>
        /// The directory box is usable only while directory search is checked. Its path is still
        /// saved on Generate Code when disabled.
        /// </summary>
        private void checkBoxSearchInDirectory_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxSearchInDirectory.Checked)
            {
                textBoxSearchDirectory.Enabled = true;
            }
            else
            {
                textBoxSearchDirectory.Enabled = false;
            }
        }
        /// <summary>
        /// The two globalization radios share a parent, so switching between them raises
        /// CheckedChanged on both, and EnableGlobalizationGroupBoxes runs twice per switch.
        /// </summary>
        private void radioButtonDontGlobalizeCode_CheckedChanged(object sender, EventArgs e)
        {
            EnableGlobalizationGroupBoxes();
        }
        private void radioButtonGlobalizeCode_CheckedChanged(object sender, EventArgs e)
        {
            EnableGlobalizationGroupBoxes();
        }
        /// <summary>
        /// Re-evaluates the #define and tag options whenever the separate-region box changes,
        /// including the change made inside EnableQueryIdGenerationOption itself.
        /// </summary>
        private void checkBoxGenerateQIdsInCode_CheckedChanged(object sender, EventArgs e)
        {
            EnableQueryIdGenerationOption();
        }
        /// <summary>
        /// Checking #define with it enabled leads EnableQueryIdGenerationOption to disable the tag
        /// radios and select Don't Generate Tag.
        /// </summary>
        private void checkBoxGenerateasDefine_CheckedChanged(object sender, EventArgs e)
        {
            EnableQueryIdGenerationOption();
        }
        /// <summary>
        /// Runs on both selection and deselection of Perl, so in either case Don't globalize ends
        /// up checked. The other language handlers re-enable the two globalization radios.
        /// </summary>
        private void radioButtonPerlScriptMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Checked = true;
            this.radioButtonDontGlobalizeCode.Enabled = false;
            this.radioButtonGlobalizeCode.Enabled = false;
            EnableQueryIdGenerationOption();
        }
        /// <summary>
        /// Like the handlers for VB Script, Managed CPP, C#, VB and XML, this runs on both check
        /// and uncheck, re-enables the globalization radios and re-evaluates the QueryId options
        /// for the new language.
        /// </summary>
        private void radioButtonJavaScriptMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        private void radioButtonVBScriptMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        /// <summary>
        /// Remembers the #define choice across language switches in GenerateDefineQIdForNative.
        /// Example: Native C with #define on, switch to C#: the option stores true and the box is
        /// cleared; switching back restores true. This writes the options immediately, even if the
        /// dialog is later cancelled.
        /// </summary>
        private void radioButtonNativeCMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            if (!this.radioButtonNativeCMsaaPlayback.Checked)
            {
                _codeGeneratorOptions.GenerateDefineQIdForNative = this.checkBoxGenerateasDefine.Checked;
                this.checkBoxGenerateasDefine.Checked = false;
            }
            else
            {
                this.checkBoxGenerateasDefine.Checked = _codeGeneratorOptions.GenerateDefineQIdForNative; // remember when switching to/from
            }
            // Runs after the #define box has been restored or cleared, so the enabled states
            // reflect the new value.
            EnableQueryIdGenerationOption();
        }
        private void radioButtonManagedCPPMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        private void radioButtonCSMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        private void radioButtonVBMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        private void radioButtonXMLMsaaPlayback_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonDontGlobalizeCode.Enabled = true;
            this.radioButtonGlobalizeCode.Enabled = true;
            EnableQueryIdGenerationOption();
        }
        #endregion
    }
}
