using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using System.Security.Policy;
using System.Security.Permissions;
using Microsoft.Win32;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// This class enables us to communicate with multiple collectors/aggregators/codeGenerators.
    /// </summary>
    [Serializable]
    internal sealed class RpfRecorder : System.MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Collectors we are currently using.
        /// </summary>
        private ArrayList _loadedCollectors;
        /// <summary>
        /// Aggregator we are currently using.
        /// </summary>
        [NonSerialized]
        private IRpfAggregator _loadedAggregator;
        /// <summary>
        /// CodeGenerator we are currently using.
        /// </summary>
        [NonSerialized]
        private IRpfCodeGenerator _loadedCodeGenerator;
        /// <summary>
        /// Final collection of the 'ReadOnlyRecordedStep's which the playback or other components
        /// can read.
        /// </summary>
        private RpfRecordedStepCollection _finalizedRecordedSteps;
        /// <summary>
        /// This boolean is used to control whether we should keep the thread for
        /// queue processing alive or not. For normal cases, we want to keep it
        /// while the RPF is recording; but for Playback, we immediately terminate it.
        ///</summary>
        private bool _keepFinalizedRecordedStepsThread;
        /// <summary>
        /// This queue holds the Raw RecordedSteps which are received from the collector thread.
        /// </summary>
        private Queue _queueForFinalizedSteps;
        /// <summary>
        /// Used for notifying the processing of the Raw steps queue that there are steps to be processed.
        /// </summary>
        [NonSerialized]
        private ManualResetEvent _queueForFinalizedNotEmptyEvent;
        /// <summary>
        /// Keeps track whether the Queue processing has been stopped or not.
        /// </summary>
        [NonSerialized]
        private ManualResetEvent _processingFinalizedRecordedStepsStopped;
        /// <summary>
        /// This Boolean determines where we will be applying Recording Aggregator (when specified)
        /// on each step, or only at the end.
        /// </summary>
        private bool _applyAggregatorRulesOnFly;
        /// <summary>
        /// Set to true only when RPF collectors are actively collecting data.
        /// </summary>
        [NonSerialized]
        internal static bool _isRecording;

        /// <summary>
        /// Disposes RPF resources.
        /// </summary>
        public void Dispose()
        {
            if (_processingFinalizedRecordedStepsStopped != null)
            {
                _processingFinalizedRecordedStepsStopped.Close();
            }

            if (_queueForFinalizedNotEmptyEvent != null)
            {
                _queueForFinalizedNotEmptyEvent.Close();
            }
        }

        /// <summary>
        /// Initializes a new instance of the RpfRecorder class.
        /// </summary>
        public RpfRecorder()
        {
            _queueForFinalizedSteps = new Queue(256);
            _queueForFinalizedNotEmptyEvent = new ManualResetEvent(false);

            _finalizedRecordedSteps = new RpfRecordedStepCollection();
            _processingFinalizedRecordedStepsStopped = new ManualResetEvent(false);
        }

        /// <summary>
        /// This method recieves the collectors/aggregator/codeGenerator provided by the RpfActivator
        /// from the RPF Isolated App Domain.
        /// </summary>
        /// <param name="loadedCollectors">The collectors the user specified.</param>
        /// <param name="loadedAggregator">The aggregator the user specified.</param>
        /// <param name="loadedCodeGenerator">The code generator the user specified.</param>
        internal void InitializeRPFComponents(
            ArrayList loadedCollectors,
            IRpfAggregator loadedAggregator,
            IRpfCodeGenerator loadedCodeGenerator)
        {
            _loadedCollectors = loadedCollectors;

            _loadedAggregator = loadedAggregator;
            _loadedCodeGenerator = loadedCodeGenerator;
        }

        /// <summary>
        /// Gets or sets the Rpf Recorder differing lifetime services.
        /// </summary>
        /// <returns></returns>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Infrastructure=true)]
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
                lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        /// <summary>
        /// Event for subscribers as soon as recorded step(s) are updated by the RPF engine.
        /// </summary>
        internal event RecordedStepsUpdatedEventHandler RecordedStepsUpdated;

        /// <summary>
        /// Dispatches RecordedStepsUpdated event to subscribers
        /// </summary>
        /// <param name="e">Event arguments containing RecordedStepsUpdated data</param>
        private void OnRecordedStepsUpdated(RecordedStepsUpdatedEventArgs e)
        {
            if (null != RecordedStepsUpdated) RecordedStepsUpdated(this, e);
        }

        /// <summary>
        /// The first step in processing Step Recordings
        /// </summary>
        /// <param name="newRecordedStep">The recorded step for processing</param>
        /// <returns>Index of newly added RecordedStep</returns>
        private int InsertNewFinalizedRecordedStep(IRpfRecordedStep newRecordedStep)
        {
            int i = _finalizedRecordedSteps.Count - 1;
            while (i >= 0)
            {
                if (_finalizedRecordedSteps[i].SortingKey <= newRecordedStep.SortingKey) 
                {
                    break;
                }
                else
                {
                    i--;
                }
            }

            i++;  //Step down to navigate to the edition point
            _finalizedRecordedSteps.Insert(i, newRecordedStep);   //"i" points to the inserted recorded step
            
            return i;
        }

        /// <summary>
        /// This method cuts and hands off the specified range of the finalized 'RecordedStep's.
        /// </summary>
        /// <param name="startIndex">The zero-based starting index of the range of the finalized 'RecordedStep's to be cut.</param>
        /// <param name="count">The number of finalized 'RecordedStep's in the range to be cut.</param>
        /// <returns></returns>
        private RpfRecordedStepCollection CutFinalizedRecordedSteps
            (int startIndex, 
            int count)
        {
            //Create the object
            RpfRecordedStepCollection recordedSteps = new RpfRecordedStepCollection();

            //Cut the specified range, copy over them
            for (int i = startIndex; i < startIndex + count; i++) recordedSteps.Add(_finalizedRecordedSteps[i]);

            _finalizedRecordedSteps.RemoveRange(startIndex, count);
            
            return recordedSteps;
        }
        #region Accessor Methods

        #region Public Properties       

        /// <summary>
        /// Gets the collectors.
        /// </summary>
        public ArrayList LoadedCollectors
        {
            get { return _loadedCollectors; }
        }
 
        /// <summary>
        /// Gets the aggregator.
        /// </summary>
        public IRpfAggregator LoadedAggregator
        {
            get { return _loadedAggregator; }
        }

        /// <summary>
        /// Gets the code generator
        /// </summary>
        public IRpfCodeGenerator LoadedCodeGenerator 
        {
            get { return _loadedCodeGenerator; }
        }

        /// <summary>
        /// Gets processId of current process.
        /// </summary>
        internal static int CurrentProcessId
        {
            get { return Process.GetCurrentProcess().Id; }
        }
        
        /// <summary>
        /// Gets whether _applyAggregatorRulesOnFly flag is ON or OFF
        /// </summary>
        public bool ApplyAggregatorRulesOnFly
        {
            get { return _applyAggregatorRulesOnFly; }
            set { _applyAggregatorRulesOnFly = value; }
        }

        /// <summary>
        /// Gets the final collection of RecordedSteps obtained from collectors.
        /// </summary>
        public RpfRecordedStepCollection GetFinalizedRecordedSteps
        {
            get { return _finalizedRecordedSteps; }
        }

        /// <summary>
        /// Helper method for removing the recorded step at the specified index from the 'finalized' collection.
        /// </summary>
        public bool RemoveFinalizedRecordedStepsAt(int index)
        {
            if (index < _finalizedRecordedSteps.Count && index > -1)
            {
                _finalizedRecordedSteps.RemoveAt(index);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Kills the current process.
        /// </summary>
        internal static void KillCurrentProcess()
        {
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Gets the name of the target process by processId.
        /// </summary>
        internal static string TargetProcessName(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    return process.ProcessName;
                }
            }
            //This is thrown when the process is not found
            catch (ArgumentException)
            {
                return null;
            }
            //This is thrown when the current user doesn't have permission to view
            //this process.
            catch (System.ComponentModel.Win32Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Gets a filename collection of all files that have been loaded by this process. 
        /// These names will be directory name + file (e.g. c:\folder\file.ext).
        /// </summary>
        internal static StringCollection LoadedFileNames(
            int processId,
            out string mainModuleName)
        {            
            mainModuleName = null;

            StringCollection loadedFileNames = new StringCollection();
            try
            {
                using Process process = Process.GetProcessById(processId);

                ProcessModuleCollection modules = process.Modules;

                for (int i = 0; i < modules.Count; ++i)
                {
                    // Only add names that start with a drive letter; this makes sure we are
                    // focusing on local disk locations, not network locations
                    if (modules[i].FileName[1] == ':')
                        loadedFileNames.Add(modules[i].FileName);
                    else
                    {
                        int lastIndex = modules[i].FileName.IndexOf(':');
                        if (lastIndex > 1)
                            loadedFileNames.Add(
                                modules[i].FileName.Substring(lastIndex - 1));
                    }
                }

                // Sometimes we need main module file names to know which executable has been launched
                mainModuleName = process.MainModule.FileName;
                if (mainModuleName[1] != ':')
                {
                    int lastIndex = mainModuleName.IndexOf(':');
                    if (lastIndex > 1)
                        mainModuleName = mainModuleName.Substring(lastIndex - 1);
                }

                return loadedFileNames;


            }
            //This is thrown when the process is not found
            catch (ArgumentException)
            {
                return null;
            }
            //This is thrown when the current user doesn't have permission to view
            //this process.
            catch (System.ComponentModel.Win32Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Initializes finalized RecordedSteps collection.
        /// </summary>
        /// <param name="recordedSteps">Collection of RecordedSteps.</param>
        public void InitializeFinalizedRecordedSteps(RpfRecordedStepCollection recordedSteps)
        {
            if (_finalizedRecordedSteps == null)
            {
                return;
            }

            _finalizedRecordedSteps.Clear();

            if (recordedSteps != null)
            {
                foreach (IRpfRecordedStep ReadOnlyRecordedStep in recordedSteps)
                {
                    _finalizedRecordedSteps.Add(ReadOnlyRecordedStep);
                }
            }
        }

        /// <summary>
        /// Adds a step to the recorded steps collection. This method is called by the collectors
        /// when they are collecting data.
        /// </summary>
        /// <param name="recordedStep">'RecordedStep' to add.</param>
        public void AddStep(IRpfRecordedStep recordedStep)
        {
            Debug.Assert(_isRecording, "Shouldn't record!");

            EnqueueRecordedStep(recordedStep);
        }
        #region RPF Recorder Control APIs

        /// <summary>
        /// Start recording the recorded steps.
        /// </summary>
        /// <param name="targetProcessIds">The Process Ids explicitly associated with the ProcessInfoCollection.</param>
        public void StartRecording(int[] targetProcessIds)
        {
            //Get rid of any old steps
            _finalizedRecordedSteps = new RpfRecordedStepCollection();

            /////
            // Creates the thread on which the recorded steps will be processed, 
            // and starts it.
            /////
            _keepFinalizedRecordedStepsThread = true;
            _processingFinalizedRecordedStepsStopped.Reset();
            Thread processingRecordedStepsThread = new Thread(new ThreadStart(ProcessFinalizedRecordedStepsThread));
            processingRecordedStepsThread.Start();

            //Start the collectors' threads.
            AddStepHandler AddStepDelegate = new AddStepHandler(AddStep);
            foreach (IRpfCollector collector in _loadedCollectors)
            {
                collector.StartCollecting(AddStepDelegate, targetProcessIds);
            }

            //Declare the recorder as active
            _isRecording = true;
        }

        /// <summary>
        /// Stop recording the recorded steps.
        /// This method does NOT call the Aggregator or CodeGenerator.
        /// </summary>
        public void StopRecording()
        {
            //Stop the collectors' threads
            foreach (IRpfCollector collector in _loadedCollectors)
            {
                collector.StopCollecting();
            }

            // Instruct the thread for processing the RecordedSteps to stop,
            // and send a signal to stop waiting for queue events.
            _keepFinalizedRecordedStepsThread = false;
            _queueForFinalizedNotEmptyEvent.Set();

            // Blocks the thread until we are sure the thread for processing the RecordedSteps is 
            // done and no longer receiving any RecordedSteps.
            _processingFinalizedRecordedStepsStopped.WaitOne();

            _isRecording = false;
        }
        #endregion

        #region Target Process Management

        /// <summary>
        /// Returns the target process IDs; currently always null.
        /// </summary>
        /// <returns></returns>
        public static int[] GetTargetProcessIds()
        {
            return null;
        }
        /// <summary>
        /// Reset list of target process IDs for all collectors. 
        /// </summary>
        /// <remarks>WARNING: This is a silly method, only here to workaround a few Playback issues</remarks>
        public void SetTargetProcessIds(int[] targetProcIds)
        {
            //Pass the target process ids on to the collectors
            foreach (IRpfCollector collector in _loadedCollectors)
            {
                collector.SetTargetProcessIds(targetProcIds);
            }
        }
        #endregion

        /// <summary>
        /// Initializes FinalCollection instance.
        /// </summary>
        public void InitFinalizedRecordedStepsCollection(
            RpfRecordedStepCollection recordedSteps)
        {
            if (recordedSteps == null)
            {
                _finalizedRecordedSteps = new RpfRecordedStepCollection();
            }
            else
            {
                _finalizedRecordedSteps = new RpfRecordedStepCollection(recordedSteps);
            } 
        }

        /// <summary>
        /// This method controls the Queue where Raw steps are sent to from the Recording Thread.
        /// The Processing Thread blocks until it receives a signal indication that there are steps
        /// to be processed. When the recording thread Enqueues a new step, it signals the
        /// processing thread to continue.
        /// 
        /// When ApplyAggregatorRulesOnFly is TRUE, then this thread 
        /// is responsible for invoking RecordingAggregator rules.
        /// </summary>
        private void ProcessFinalizedRecordedStepsThread()
        {          
            // This flag specifies whether RecordingAggregatorRules need to be applied for every Recorded step
            bool shouldAggregateEveryStep =
                    _loadedAggregator != null && _applyAggregatorRulesOnFly == true;

            IRpfRecordedStep newlyReceivedStep;

            try
            {
                while (_keepFinalizedRecordedStepsThread == true || _queueForFinalizedSteps.Count > 0)
                {
                    // Give time for others to run
                    Thread.Sleep(1);

                    // This call will block until the queue event is set
                    _queueForFinalizedNotEmptyEvent.WaitOne();
                
                    if (null == (newlyReceivedStep = DequeueRecordedStep()))
                        continue;
                    
                    RpfRecordedStepCollection newFinalizedRecordedSteps = null;

                    int insertionPoint = InsertNewFinalizedRecordedStep(newlyReceivedStep);
                    int currIndex = (insertionPoint > 0) ? insertionPoint - 1 : insertionPoint;

                    //Check if Aggregator Rules should be applied for each added RecordedStep 
                    if (shouldAggregateEveryStep)
                    {
                        int stepsToBeAggregated = _finalizedRecordedSteps.Count - currIndex;
                        while (currIndex >= 0)
                        {
                            RpfRecordedStepCollection cutStepArray = CutFinalizedRecordedSteps(currIndex, stepsToBeAggregated);
                            newFinalizedRecordedSteps = _loadedAggregator.ApplyRules(cutStepArray);
                            if (cutStepArray.Count == 0 || newFinalizedRecordedSteps.Count == 0) break;

                            for (int i = 0; i < newFinalizedRecordedSteps.Count; i++)
                                _finalizedRecordedSteps.Add(newFinalizedRecordedSteps[i]);

                            if (currIndex == 0 || cutStepArray[0].Equals(newFinalizedRecordedSteps[0])) 
                            {
                                break;
                            }

                            --currIndex;
                            stepsToBeAggregated = _finalizedRecordedSteps.Count - currIndex;
                        }
                    }
                    else
                    {
                        // No aggregation is applied, only the new step is reported
                        newFinalizedRecordedSteps = new RpfRecordedStepCollection();
                        newFinalizedRecordedSteps.Add(newlyReceivedStep);
                    }
                                    
                    RecordedStepsUpdatedEventArgs recordedStepsUpdatedEventArgs;

                    //Create RecordedStepsUpdated event arguments
                    if (shouldAggregateEveryStep)
                    {
                        if (insertionPoint > 0 && null != newFinalizedRecordedSteps)
                        {
                            RpfRecordedStepCollection updatedSteps = new RpfRecordedStepCollection();
                            //Generate only new steps skipping the test step which is already on screen
                            for (int i = 0; i < newFinalizedRecordedSteps.Count-1; i++)
                            {
                                updatedSteps.Add(newFinalizedRecordedSteps[i+1]);
                            }

                            recordedStepsUpdatedEventArgs = new RecordedStepsUpdatedEventArgs(currIndex + 1, shouldAggregateEveryStep, updatedSteps);
                        }
                        else
                        {
                            //Generate all steps as new
                            recordedStepsUpdatedEventArgs = new RecordedStepsUpdatedEventArgs(0, shouldAggregateEveryStep, newFinalizedRecordedSteps);
                        }
                    }
                    else
                    {
                        recordedStepsUpdatedEventArgs = new RecordedStepsUpdatedEventArgs(insertionPoint, shouldAggregateEveryStep, newFinalizedRecordedSteps);
                    }

                    /////
                    // Fire an event to notify any and all subscribers that the queue has been dequeued.
                    /////
                    OnRecordedStepsUpdated(recordedStepsUpdatedEventArgs);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Finalized Recorded Steps queue processing thread terminated unexpectedly\r\n\r\nDetails: " + e.ToString(), "Recorder Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }

            _processingFinalizedRecordedStepsStopped.Set();
        }
        #region 'Queue of RecordedSteps' Methods

        /// <summary>
        /// Adds a 'ReadOnlyRecordedStep' to this instance's internal queue.
        /// </summary>
        /// <param name="recordedStep">The 'IRpfRecordedStep' object to push.</param>
        internal void EnqueueRecordedStep(IRpfRecordedStep recordedStep)
        {
            lock (_queueForFinalizedSteps.SyncRoot)
            {
                //Add the new step to the queue
                _queueForFinalizedSteps.Enqueue(recordedStep);
            }

            //Signal the thread that the queue is no longer empty
            _queueForFinalizedNotEmptyEvent.Set();
        }

        /// <summary>
        /// Removes and returns the first 'IRpfRecordedStep' object from this instance's internal queue.
        /// </summary>
        public IRpfRecordedStep DequeueRecordedStep()
        {
            lock (_queueForFinalizedSteps.SyncRoot)
            {
                if (_queueForFinalizedSteps.Count > 0)
                    return (IRpfRecordedStep)_queueForFinalizedSteps.Dequeue();

                // Reset the event as we just emptied the queue
                _queueForFinalizedNotEmptyEvent.Reset();

                return null;
            }
        }
        #endregion
    }
}
