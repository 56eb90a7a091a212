using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Windows.Forms;
using MS.RecordPlaybackFramework;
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
