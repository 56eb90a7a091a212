using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;

namespace RPF.Tests
{
    public class RecordingTests
    {
        private const string PrintDialog =
            "<Window hwnd='0x500' class='#32770' text='Print' key='print' left='100' top='100' width='300' height='200'>" +
            "  <Window hwnd='0x501' class='Edit' id='1001' role='42' key='copies' left='120' top='130' width='100' height='22'/>" +
            "  <Window hwnd='0x502' class='ComboBox' id='1002' text='Printer' role='46' key='printers' state='0x400' left='120' top='160' width='150' height='60'>" +
            "    <Element role='34' name='Laser' key='laser' left='120' top='182' width='150' height='20'/>" +
            "  </Window>" +
            "  <Window hwnd='0x503' class='Button' id='1' text='OK' role='43' left='120' top='250' width='80' height='24'/>" +
            "</Window>";

        private static string[] Actions(RecordedStep[] steps)
        {
            return steps.Select(step => step.ActionName).ToArray();
        }

        [Fact]
        public void RecordingAClickGivesTheStepWithItsElementAndQueryId()
        {
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Move x='150' y='262'/><Down button='Left'/><Up button='Left'/>",
                new NativeCollectorRecordingOptions(), 1);

            RecordedStep click = Assert.Single(steps);
            Assert.Equal("Left button down", click.ActionName);
            Assert.Equal(30, click.Coordinates.X);
            Assert.Equal(12, click.Coordinates.Y);
            Assert.Equal("OK", click.MsaaElements[0].Name);
            Assert.Equal(";Name => 'Print' && ClassName => '#32770';ControlId = '1';Role = 'push button'", click.MsaaElements[0].QueryId);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, click.SnapshotBuffer.Take(4).ToArray());
        }

        [Fact]
        public void AStepOnALiveProcessKeepsTheDirectoryOfItsMainModule()
        {
            using (Process process = Process.Start("sleep", "30"))
            {
                string mainModuleDirectory = Path.GetDirectoryName(process.MainModule.FileName);
                RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog.Replace("id='1' text='OK'", "id='1' pid='" + process.Id + "' text='OK'"),
                    "<Move x='150' y='262'/><Down button='Left'/><Up button='Left'/>",
                    new NativeCollectorRecordingOptions(), 1);
                process.Kill();

                Assert.Equal(mainModuleDirectory, Assert.Single(steps).MainModulePath);
            }
        }

        [Fact]
        public void MouseRulesGiveDoubleClickDraggingWheelAndRightButton()
        {
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Move x='130' y='140'/><Down button='Left'/><Up button='Left'/><Down button='Left'/><Up button='Left'/>" +
                "<Move x='150' y='140'/><Down button='Left'/><Move x='160' y='141'/><Move x='170' y='142'/><Up button='Left'/>" +
                "<Wheel delta='-240'/><Down button='Right'/><Up button='Right'/>",
                new NativeCollectorRecordingOptions(), 9);

            Assert.Equal(new[] { "Left button down", "Left button double click", "Left button down", "Start dragging",
                "Mouse move", "Mouse move", "Stop dragging", "Mouse wheel", "Right button down" }, Actions(steps));
            Assert.Equal(30, steps[3].Coordinates.X);
            Assert.Equal(50, steps[6].Coordinates.X);
            Assert.Equal(new[] { "-240" }, steps[7].AdditionalInfo());
        }

        [Fact]
        public void SwappedButtonsDragWithTheLogicalLeftButton()
        {
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Move x='150' y='140'/><Down button='Right'/><Move x='160' y='141'/><Move x='170' y='142'/><Up button='Right'/>",
                new NativeCollectorRecordingOptions(), 5, "swapButtons='true'");

            Assert.Equal(new[] { "Left button down", "Start dragging", "Mouse move", "Mouse move", "Stop dragging" }, Actions(steps));
        }

        [Fact]
        public void KeysAreRecordedOnTheFocusedElementWithTheirModifiers()
        {
            NativeCollectorRecordingOptions options = new NativeCollectorRecordingOptions();
            options.RecordNumpadSeparately = true;
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Focus target='copies'/><Key vk='16' down='true'/><Key vk='72'/><Key vk='16' down='false'/>" +
                "<Key vk='162' down='true'/><Key vk='83'/><Key vk='162' down='false'/><Key vk='13'/><Key vk='101'/><Key vk='53'/>",
                options, 5);

            Assert.Equal(new[] { "H", "s", "{ENTER}", "{NUMPAD5}", "5" }, steps.Select(step => step.AdditionalInfo()[0]).ToArray());
            Assert.Equal(new[] { "Shift", "Ctrl", "", "", "" }, steps.Select(step => step.KeyModifiers).ToArray());
            Assert.All(steps, step => Assert.Equal(";Name => 'Print' && ClassName => '#32770';ControlId = '1001';Role = 'editable text'", step.MsaaElements[0].QueryId));
        }

        [Fact]
        public void OptionsTurnedOffRecordNothing()
        {
            NativeCollectorRecordingOptions options = new NativeCollectorRecordingOptions();
            options.RecordLeftButtonDown = options.RecordRightButtonDown = options.RecordMouseWheel = options.RecordKeyDown = false;
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Move x='150' y='262'/><Down button='Left'/><Up button='Left'/><Wheel delta='120'/>" +
                "<Down button='Right'/><Up button='Right'/><Focus target='copies'/><Key vk='65'/>",
                options, 0);

            Assert.Empty(steps);
        }

        [Fact]
        public void AllWinEventsGiveTheirSteps()
        {
            NativeCollectorRecordingOptions options = new NativeCollectorRecordingOptions();
            options.RecordAllWinEvents = true;
            RecordedStep[] steps = StandInDesktopFile.Record(PrintDialog,
                "<Focus target='copies'/><Event type='StateChange' target='printers' state='0x200'/><Event type='Selection' target='laser'/>" +
                "<Event type='ValueChange' target='copies' value='2'/><Event type='Show' target='print'/>",
                options, 5);

            Assert.Equal(new[] { "Focus change", "Expand", "Select", "Change value", "Window opened" }, Actions(steps));
            Assert.Equal("Laser", steps[2].MsaaElements[0].Name);
        }
    }
}
