using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Windows.Forms;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeAggregator;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace RPF
{
    /// <summary>
    /// RPF's main window: loads the collector, aggregator and code generator, records and shows the steps.
    /// </summary>
    internal class RpfMain : Form
    {
        #region Member data

        private RpfActivator _rpfActivator;
        private RpfRecorder _rpfRecorder;
        private NativeCollectorRecordingOptions _recordingOptions = new NativeCollectorRecordingOptions();
        private bool _recording;

        private FlowLayoutPanel _commandPanel;
        private Button _recordButton;
        private Button _stopButton;
        private ListView _stepsListView;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the main window and loads RPF's components from RPF's own assembly.
        /// </summary>
        public RpfMain()
        {
            InitializeComponent();

            Assembly rpfAssembly = Assembly.GetExecutingAssembly();
            _rpfActivator = new RpfActivator(new Assembly[] { rpfAssembly }, rpfAssembly, rpfAssembly, false);
            _rpfRecorder = _rpfActivator.RpfRecorder;
            _rpfRecorder.RecordedStepsUpdated += new RecordedStepsUpdatedEventHandler(OnRecordedStepsUpdated);
            LoadDefaultAdvancedFilters();
            if (UIAutomationExtensions.DebugMode)
            {
                // the collector records in the RPF AppDomain, which has debug mode of its own
                _rpfActivator.RpfAppDomain.DoCallBack(EnableDebugMode);
            }
            UpdateCommands();
        }

        private void InitializeComponent()
        {
            _commandPanel = new FlowLayoutPanel();
            _recordButton = new Button();
            _stopButton = new Button();
            _stepsListView = new ListView();

            _recordButton.Text = "Record";
            _recordButton.Click += new EventHandler(OnRecordClick);
            _stopButton.Text = "Stop";
            _stopButton.Click += new EventHandler(OnStopClick);

            _commandPanel.Dock = DockStyle.Top;
            _commandPanel.AutoSize = true;
            _commandPanel.Controls.Add(_recordButton);
            _commandPanel.Controls.Add(_stopButton);
            InitializeAdvancedFiltersCommands();
            Button generateCodeButton = new Button();
            generateCodeButton.Text = "Generate Code...";
            generateCodeButton.AutoSize = true;
            generateCodeButton.Click += new EventHandler(OnGenerateCodeClick);
            _commandPanel.Controls.Add(generateCodeButton);
            Button generateQueryIdsButton = new Button();
            generateQueryIdsButton.Text = "Generate QueryIds...";
            generateQueryIdsButton.AutoSize = true;
            generateQueryIdsButton.Click += new EventHandler(OnGenerateQueryIdsClick);
            _commandPanel.Controls.Add(generateQueryIdsButton);
            Button globalizeCodeFromFileButton = new Button();
            globalizeCodeFromFileButton.Text = "Globalize Code From File...";
            globalizeCodeFromFileButton.AutoSize = true;
            globalizeCodeFromFileButton.Click += new EventHandler(OnGlobalizeCodeFromFileClick);
            _commandPanel.Controls.Add(globalizeCodeFromFileButton);
            InitializeInspectorCommand();

            _stepsListView.Dock = DockStyle.Fill;
            _stepsListView.View = View.Details;
            _stepsListView.FullRowSelect = true;
            _stepsListView.Columns.Add("Action", 130);
            _stepsListView.Columns.Add("Modifiers", 70);
            _stepsListView.Columns.Add("Element", 130);
            _stepsListView.Columns.Add("QueryId", 420);

            Text = "Record & Playback Framework";
            ClientSize = new Size(760, 420);
            Controls.Add(_stepsListView);
            Controls.Add(_commandPanel);
        }

        #endregion

        #region Recording

        private void OnRecordClick(object sender, EventArgs e)
        {
            _stepsListView.Items.Clear();
            foreach (IRpfCollector collector in _rpfRecorder.LoadedCollectors)
            {
                collector.RecordingOptions = _recordingOptions;
            }
            _rpfRecorder.StartRecording(null);
            _recording = true;
            UpdateCommands();
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            _rpfRecorder.StopRecording();
            _recording = false;
            UpdateCommands();
        }

        private void UpdateCommands()
        {
            _recordButton.Enabled = !_recording;
            _stopButton.Enabled = _recording;
            _applyFiltersOnFlyCheckBox.Enabled = !_recording;
        }

        /// <summary>
        /// Called on the RPF AppDomain's thread: the rows are changed on the UI thread.
        /// </summary>
        private void OnRecordedStepsUpdated(object sender, RecordedStepsUpdatedEventArgs e)
        {
            BeginInvoke(new RecordedStepsUpdatedEventHandler(ShowRecordedSteps), sender, e);
        }

        /// <summary>
        /// Inserts the updated steps at e.InsertIndex; aggregated steps replace the rows from there on.
        /// </summary>
        private void ShowRecordedSteps(object sender, RecordedStepsUpdatedEventArgs e)
        {
            while (e.AggregatorRulesApplied && _stepsListView.Items.Count > e.InsertIndex)
            {
                _stepsListView.Items.RemoveAt(e.InsertIndex);
            }
            int index = e.InsertIndex;
            foreach (IRpfRecordedStep step in e.UpdatedSteps)
            {
                _stepsListView.Items.Insert(index++, StepRow(step));
            }
        }

        /// <summary>
        /// The row of a step: its action, key modifiers, element name and QueryId.
        /// </summary>
        private static ListViewItem StepRow(IRpfRecordedStep step)
        {
            RecordedStep recordedStep = (RecordedStep)step;
            IRpfElementInfo element = 0 < recordedStep.MsaaElements.Count ? (IRpfElementInfo)recordedStep.MsaaElements[0] : new VoidElementInfo();
            return new ListViewItem(new string[] { recordedStep.ActionName, recordedStep.KeyModifiers, element.Name, element.QueryId });
        }

        #endregion

        #region Advanced filters

        private Button _advancedFiltersButton;
        private CheckBox _applyFiltersOnFlyCheckBox;

        /// <summary>
        /// Adds "Advanced Filters..." and "Apply filters while recording" to the commands; Stop then filters the steps.
        /// </summary>
        private void InitializeAdvancedFiltersCommands()
        {
            _advancedFiltersButton = new Button();
            _advancedFiltersButton.Text = "Advanced Filters...";
            _advancedFiltersButton.AutoSize = true;
            _advancedFiltersButton.Click += new EventHandler(OnAdvancedFiltersClick);
            _applyFiltersOnFlyCheckBox = new CheckBox();
            _applyFiltersOnFlyCheckBox.Text = "Apply filters while recording";
            _applyFiltersOnFlyCheckBox.AutoSize = true;
            _applyFiltersOnFlyCheckBox.CheckedChanged += new EventHandler(OnApplyFiltersOnFlyChanged);
            // Runs after OnStopClick, which was added first.
            _stopButton.Click += new EventHandler(OnStopApplyAdvancedFilters);
            _commandPanel.Controls.Add(_advancedFiltersButton);
            _commandPanel.Controls.Add(_applyFiltersOnFlyCheckBox);
        }

        /// <summary>
        /// The aggregator reached across the AppDomain boundary.
        /// </summary>
        private NativeAggregator Aggregator
        {
            get { return (NativeAggregator)_rpfRecorder.LoadedAggregator; }
        }

        /// <summary>
        /// Hands the filters of AdvancedFilters.raf, beside RPF.exe, to the aggregator.
        /// </summary>
        private void LoadDefaultAdvancedFilters()
        {
            string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AdvancedFilters.raf");
            using (UIAdvancedFilters dialog = new UIAdvancedFilters())
            {
                dialog.UIAdvancedFiltersSupport.OpenAdvancedFiltersFile(fileName);
                Aggregator.AdvancedFilters = dialog.UIAdvancedFiltersSupport.AdvancedFilters;
            }
        }

        /// <summary>
        /// Edits the aggregator's filters in their dialog; closing it with Close hands the edited filters back.
        /// </summary>
        private void OnAdvancedFiltersClick(object sender, EventArgs e)
        {
            using (UIAdvancedFilters dialog = new UIAdvancedFilters())
            {
                dialog.UIAdvancedFiltersSupport.InitAdvancedFilters(Aggregator.AdvancedFilters);
                dialog.InitializeDialog();
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Aggregator.AdvancedFilters = dialog.UIAdvancedFiltersSupport.AdvancedFilters;
                }
            }
        }

        private void OnApplyFiltersOnFlyChanged(object sender, EventArgs e)
        {
            _rpfRecorder.ApplyAggregatorRulesOnFly = _applyFiltersOnFlyCheckBox.Checked;
        }

        /// <summary>
        /// Without filtering while recording, the finalized steps are filtered at Stop; the rows are replaced
        /// after the rows still queued from the recording.
        /// </summary>
        private void OnStopApplyAdvancedFilters(object sender, EventArgs e)
        {
            if (_rpfRecorder.ApplyAggregatorRulesOnFly)
                return;
            RpfRecordedStepCollection steps = Aggregator.ApplyRules(_rpfRecorder.GetFinalizedRecordedSteps);
            _rpfRecorder.InitFinalizedRecordedStepsCollection(steps);
            BeginInvoke(new RecordedStepsUpdatedEventHandler(ShowRecordedSteps), this, new RecordedStepsUpdatedEventArgs(0, true, steps));
        }

        #endregion

        #region Inspector

        private Button _inspectorButton;

        /// <summary>
        /// Adds "Inspector" to the commands.
        /// </summary>
        private void InitializeInspectorCommand()
        {
            _inspectorButton = new Button();
            _inspectorButton.Text = "Inspector";
            _inspectorButton.Click += new EventHandler(OnInspectorClick);
            _commandPanel.Controls.Add(_inspectorButton);
        }

        /// <summary>
        /// Opens an inspector over RPF's recording options: its MSAA / UIA choice holds for the next recording.
        /// </summary>
        private void OnInspectorClick(object sender, EventArgs e)
        {
            new UIElementLocator(_recordingOptions).Start();
        }

        #endregion

        #region Code generation

        private void OnGenerateCodeClick(object sender, EventArgs e)
        {
            GenerateCode(false);
        }

        private void OnGenerateQueryIdsClick(object sender, EventArgs e)
        {
            GenerateCode(true);
        }

        /// <summary>
        /// Opens the code generator's dialog over the current steps: for their playback code, or for their QueryIds only.
        /// </summary>
        private void GenerateCode(bool queryIdsOnly)
        {
            MS.RecordPlaybackFramework.RpfNativeCodeGenerator.NativeCodeGenerator.QueryIdsOnly = queryIdsOnly;
            _rpfRecorder.LoadedCodeGenerator.GenerateCode(_rpfRecorder.GetFinalizedRecordedSteps);
        }

        /// <summary>
        /// Asks for a code file and its modules-info file and opens the code generator's dialog to globalize the code.
        /// </summary>
        private void OnGlobalizeCodeFromFileClick(object sender, EventArgs e)
        {
            using (OpenFileDialog codeFileDialog = new OpenFileDialog())
            using (OpenFileDialog modulesInfoFileDialog = new OpenFileDialog())
            {
                codeFileDialog.Title = "Code File To Globalize";
                codeFileDialog.Filter = "Code files (*.cs;*.vb;*.cpp;*.h)|*.cs;*.vb;*.cpp;*.h|All files (*.*)|*.*";
                modulesInfoFileDialog.Title = "Modules Info File Of The Code";
                modulesInfoFileDialog.Filter = "Modules info files (*.xml)|*.xml|All files (*.*)|*.*";
                if (DialogResult.OK == codeFileDialog.ShowDialog(this) && DialogResult.OK == modulesInfoFileDialog.ShowDialog(this))
                {
                    MS.RecordPlaybackFramework.RpfNativeCodeGenerator.NativeCodeGenerator.QueryIdsOnly = false;
                    _rpfRecorder.LoadedCodeGenerator.GlobalizeCodeFromFile(codeFileDialog.FileName, modulesInfoFileDialog.FileName);
                }
            }
        }

        #endregion

        #region Debug mode

        private static void EnableDebugMode()
        {
            UIAutomationExtensions.DebugMode = true;
        }

        #endregion

        #region Lifetime

        /// <summary>
        /// The recorder calls this window from the RPF AppDomain: it lives as long as the process.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
                lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_recording)
            {
                OnStopClick(this, EventArgs.Empty);
            }
            base.OnFormClosing(e);
        }

        #endregion
    }
}
