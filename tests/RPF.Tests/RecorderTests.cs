using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using MS.RecordPlaybackFramework;
using Xunit;

namespace RPF.Tests
{
    /// <summary>
    /// A step as small as the recorder needs: its sorting key.
    /// </summary>
    [Serializable]
    internal class KeyedStep : IRpfRecordedStep
    {
        private readonly long _key;

        public KeyedStep(long key)
        {
            _key = key;
        }

        public long SortingKey
        {
            get { return _key; }
        }
    }

    /// <summary>
    /// Receives RecordedStepsUpdated from the RPF AppDomain.
    /// </summary>
    internal class StepsUpdatedSink : MarshalByRefObject
    {
        private readonly List<RecordedStepsUpdatedEventArgs> _events = new List<RecordedStepsUpdatedEventArgs>();

        public void OnRecordedStepsUpdated(object sender, RecordedStepsUpdatedEventArgs e)
        {
            lock (_events)
            {
                _events.Add(e);
                Monitor.PulseAll(_events);
            }
        }

        public List<RecordedStepsUpdatedEventArgs> WaitFor(int count)
        {
            lock (_events)
            {
                while (_events.Count < count)
                {
                    Assert.True(Monitor.Wait(_events, 10000), "RecordedStepsUpdated did not come");
                }
                return new List<RecordedStepsUpdatedEventArgs>(_events);
            }
        }
    }

    /// <summary>
    /// A collector that, as the native one does, hands on one more step while it stops.
    /// </summary>
    internal class StepOnStopCollector : MarshalByRefObject, IRpfCollector
    {
        private AddStepHandler _addStep;

        public void StartCollecting(AddStepHandler addStep, int[] targetProcessIds) { _addStep = addStep; }
        public void StopCollecting() { _addStep(new KeyedStep(100)); }
        public int[] GetTargetProcessIds() { return null; }
        public void SetTargetProcessIds(int[] targetProcIds) { }
        public object RecordingOptions { get; set; }
        public string Name { get { return "Step on stop"; } }
    }

    public class RecorderTests
    {
        private static RpfRecorder NewRecorder(StepsUpdatedSink sink)
        {
            RpfRecorder recorder = new RpfActivator(new Assembly[0], null, null, false).RpfRecorder;
            recorder.RecordedStepsUpdated += new RecordedStepsUpdatedEventHandler(sink.OnRecordedStepsUpdated);
            return recorder;
        }

        private static long[] Keys(RpfRecordedStepCollection steps)
        {
            long[] keys = new long[steps.Count];
            for (int i = 0; i < steps.Count; i++)
            {
                keys[i] = steps[i].SortingKey;
            }
            return keys;
        }

        [Fact]
        public void RecordedStepsComeOutOrderedBySortingKey()
        {
            StepsUpdatedSink sink = new StepsUpdatedSink();
            RpfRecorder recorder = NewRecorder(sink);

            recorder.StartRecording(null);
            recorder.AddStep(new KeyedStep(10));
            sink.WaitFor(1);
            recorder.AddStep(new KeyedStep(30));
            sink.WaitFor(2);
            recorder.AddStep(new KeyedStep(20));
            List<RecordedStepsUpdatedEventArgs> events = sink.WaitFor(3);
            recorder.StopRecording();

            Assert.Equal(new[] { 0, 1, 1 }, events.ConvertAll(e => e.InsertIndex).ToArray());
            Assert.All(events, e => Assert.False(e.AggregatorRulesApplied));
            Assert.Equal(20, events[2].UpdatedSteps[0].SortingKey);
            Assert.Equal(new long[] { 10, 20, 30 }, Keys(recorder.GetFinalizedRecordedSteps));
        }

        [Fact]
        public void StopRecordingEndsProcessingAndAllowsANewRecording()
        {
            StepsUpdatedSink sink = new StepsUpdatedSink();
            RpfRecorder recorder = NewRecorder(sink);

            recorder.StartRecording(null);
            recorder.AddStep(new KeyedStep(1));
            sink.WaitFor(1);
            recorder.StopRecording();
            Assert.Single(recorder.GetFinalizedRecordedSteps);

            recorder.StartRecording(null);
            Assert.Empty(recorder.GetFinalizedRecordedSteps);
            recorder.StopRecording();
        }

        [Fact]
        public void StopRecordingKeepsEveryStepHandedOnBeforeAndWhileItStops()
        {
            RpfRecorder recorder = new RpfActivator(new Assembly[] { typeof(RecorderTests).Assembly }, null, null, false).RpfRecorder;

            for (int session = 0; session < 2; session++)
            {
                recorder.StartRecording(null);
                for (int key = 0; key < 20; key++)
                {
                    recorder.AddStep(new KeyedStep(key));
                }
                recorder.StopRecording();
                Assert.Equal(21, recorder.GetFinalizedRecordedSteps.Count);
            }
        }

        [Fact]
        public void FinalizedStepsKeepTheirRules()
        {
            RpfRecorder recorder = NewRecorder(new StepsUpdatedSink());
            RpfRecordedStepCollection steps = new RpfRecordedStepCollection(new KeyedStep(1), new KeyedStep(2));

            recorder.InitFinalizedRecordedStepsCollection(steps);
            steps.RemoveAt(0);
            Assert.Equal(new long[] { 1, 2 }, Keys(recorder.GetFinalizedRecordedSteps));

            Assert.False(recorder.RemoveFinalizedRecordedStepsAt(-1));
            Assert.False(recorder.RemoveFinalizedRecordedStepsAt(2));
            Assert.True(recorder.RemoveFinalizedRecordedStepsAt(0));
            Assert.Equal(new long[] { 2 }, Keys(recorder.GetFinalizedRecordedSteps));

            recorder.InitFinalizedRecordedStepsCollection(null);
            Assert.Empty(recorder.GetFinalizedRecordedSteps);
            Assert.Empty(new RpfRecordedStepCollection((RpfRecordedStepCollection)null));
        }
    }
}
