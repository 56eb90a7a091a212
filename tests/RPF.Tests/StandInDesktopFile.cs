using System;
using System.IO;
using System.Reflection;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace RPF.Tests
{
    /// <summary>
    /// A described desktop written by a test, chosen through RPF_DESKTOP while the test runs.
    /// </summary>
    internal sealed class StandInDesktopFile : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "rpf-desktop-" + Guid.NewGuid().ToString("N") + ".xml");

        internal StandInDesktopFile(string windows, string input, string desktopAttributes = "")
        {
            File.WriteAllText(_path, "<Desktop " + desktopAttributes + ">" + windows + "<Input pause=\"20\">" + input + "</Input></Desktop>");
            Environment.SetEnvironmentVariable("RPF_DESKTOP", _path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RPF_DESKTOP", null);
            File.Delete(_path);
        }

        /// <summary>
        /// Records the desktop's input as RpfMain does (RpfActivator over RPF, the collector's options set
        /// before Record) until the steps expected have come, then stops and gives the finalized steps.
        /// </summary>
        internal static RecordedStep[] Record(string windows, string input, NativeCollectorRecordingOptions options, int expectedSteps, string desktopAttributes = "")
        {
            using (new StandInDesktopFile(windows, input, desktopAttributes))
            {
                Assembly rpf = typeof(RpfRecorder).Assembly;
                RpfRecorder recorder = new RpfActivator(new Assembly[] { rpf }, rpf, rpf, false).RpfRecorder;
                foreach (IRpfCollector collector in recorder.LoadedCollectors)
                {
                    collector.RecordingOptions = options;
                }
                StepsUpdatedSink sink = new StepsUpdatedSink();
                recorder.RecordedStepsUpdated += new RecordedStepsUpdatedEventHandler(sink.OnRecordedStepsUpdated);

                recorder.StartRecording(null);
                if (0 < expectedSteps)
                {
                    sink.WaitFor(expectedSteps);
                }
                else
                {
                    System.Threading.Thread.Sleep(1500);
                }
                recorder.StopRecording();

                RpfRecordedStepCollection finalized = recorder.GetFinalizedRecordedSteps;
                RecordedStep[] steps = new RecordedStep[finalized.Count];
                finalized.CopyTo(steps, 0);
                return steps;
            }
        }
    }
}
