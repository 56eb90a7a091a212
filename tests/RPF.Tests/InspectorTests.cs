using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using StandInDesktop;
using Xunit;

namespace RPF.Tests
{
    public class InspectorTests
    {
        private const string PrintDialog =
            "<Window hwnd='0x500' class='#32770' text='Print' left='100' top='100' width='300' height='200'>" +
            "  <Window hwnd='0x501' class='Edit' id='1001' role='42' value='2' left='120' top='130' width='100' height='22'/>" +
            "  <Window hwnd='0x503' class='Button' id='1' text='OK' role='43' left='120' top='250' width='80' height='24'/>" +
            "</Window>";

        /// <summary>
        /// Opens the inspector as RpfMain does, the test's thread being its UI thread, and waits for its content.
        /// </summary>
        private static UIElementLocator StartLocator(NativeCollectorRecordingOptions options)
        {
            UIElementLocator locator = new UIElementLocator(options);
            locator.Start();
            PumpUntil(() => null != locator._actualName);
            return locator;
        }

        private static void PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "the inspector did not come to the state expected");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Closes the inspector by an item of its menu, or by its close box (no item); its locating and
        /// monitoring threads end.
        /// </summary>
        private static void CloseInspector(UIElementLocator locator, int item)
        {
            if (0 > item)
            {
                locator._inspectorForm.Close();
            }
            else
            {
                locator._inspectorForm.contextMenuStrip.Items[item].PerformClick();
            }
            PumpUntil(() => !locator._locatingThread.IsAlive && !locator._inspectorForm._inspectorMonitoringThread.IsAlive);
            Assert.True(locator._inspectorForm.IsDisposed);
        }

        [Fact]
        public void InspectorShowsTheElementUnderTheCursorWithItsQueryIds()
        {
            using (new StandInDesktopFile(PrintDialog, "<Move x='130' y='140'/>"))
            {
                UIElementLocator locator = StartLocator(new NativeCollectorRecordingOptions());

                Assert.Equal("RPF Inspector [MSAA]", locator._inspectorForm.Text);
                Assert.Equal(new[] { "Name: ", "Role: editable text", "State: normal", "Value: 2", "ClassName: Edit", "ControlId: 0",
                    "ControlName: ", "AutomationId: ", "BoundingRectangle: 120, 130, 220, 152",
                    "Partial QueryId: ;Name => 'Print' && ClassName => '#32770';ControlId = '1001';Role = 'editable text'",
                    "Full QueryId: ;Name = 'Print' && Role = 'window';ControlId = '1001';Role = 'editable text' && ClassName = 'Edit'",
                    "Window QueryId: ;[Window] Name = 'Print' && ClassName = '#32770';Role = 'editable text' && ClassName = 'Edit' (30, 40)" },
                    locator._inspectorForm.textBoxResult.Lines);
                Assert.Equal(locator._actualName.Replace(Environment.NewLine, "\n"), locator._inspectorForm.textBoxResult.Text);
                Assert.Equal(";Name => 'Print' && ClassName => '#32770';ControlId = '1001';Role = 'editable text'", locator._currentQueryId);

                // the inspector is kept beside the cursor
                Assert.Equal(new System.Drawing.Point(146, 156), locator._inspectorForm.Location);

                CloseInspector(locator, 1);
                Assert.Equal(locator._actualName.Replace(Environment.NewLine, "\n"), Clipboard.GetText());
            }
        }

        [Fact]
        public void PauseKeyKeepsTheContentWhileTheCursorMoves()
        {
            using (new StandInDesktopFile(PrintDialog, "<Key vk='19'/>"))
            {
                // the first look, at once, finds OK; the Pause key comes later
                NativeMethods.SetCursorPos(150, 262);
                UIElementLocator locator = StartLocator(new NativeCollectorRecordingOptions());
                PumpUntil(() => locator._inspectorForm.labelHelpInfo.Text.StartsWith("Press \"Pause\" button to continue"));
                Assert.True(locator._inspectorForm._isFromPointPaused);

                NativeMethods.SetCursorPos(130, 140);
                Stopwatch watch = Stopwatch.StartNew();
                PumpUntil(() => 300 < watch.ElapsedMilliseconds);
                Assert.StartsWith("Name: OK" + Environment.NewLine, locator._actualName);
                CloseInspector(locator, -1);
            }
        }

        [Fact]
        public void CtrlWinHomeShowsTheMenuOnTheInspectorsThreadAtTheCursor()
        {
            using (new StandInDesktopFile(PrintDialog, "<Key vk='17' down='true'/><Key vk='91' down='true'/><Key vk='36'/>"))
            {
                // the script starts once the inspector's hooks are in, after the menu is watched
                UIElementLocator locator = new UIElementLocator(new NativeCollectorRecordingOptions());
                locator.Start();
                ContextMenuStrip menu = locator._inspectorForm.contextMenuStrip;
                Thread shownOn = null;
                menu.VisibleChanged += delegate { shownOn = shownOn ?? Thread.CurrentThread; };
                PumpUntil(() => menu.Visible);

                Assert.Same(Thread.CurrentThread, shownOn);
                NativeMethods.POINT cursor;
                NativeMethods.GetCursorPos(out cursor);
                Assert.Equal(new System.Drawing.Point(cursor.x, cursor.y), menu.Location);
                menu.Close();
                CloseInspector(locator, -1);
            }
        }

        [Fact]
        public void TechnologyChoiceReachesTheOptionsAndTheSearchAttributes()
        {
            using (new StandInDesktopFile(PrintDialog, "<Move x='150' y='262'/>"))
            {
                NativeCollectorRecordingOptions options = new NativeCollectorRecordingOptions();
                UIElementLocator locator = StartLocator(options);

                locator._inspectorForm.uIAToolStripMenuItem.PerformClick();
                Assert.Equal(AccTechnology.UIA, options.AccTechnology);
                Assert.Equal("RPF Inspector [UIA]", locator._inspectorForm.Text);
                Assert.False(locator._inspectorForm.mSAAToolStripMenuItem.Checked);

                CloseInspector(locator, 3);
                Assert.Equal(";[Window] Name => 'Print' && ClassName => '#32770';[UIA] ControlId = '1';[UIA] Role = 'push button'", Clipboard.GetText());
            }
        }

        [Fact]
        public void DebugModeFramesTheElementUnderTheCursor()
        {
            using (new StandInDesktopFile(PrintDialog, "<Move x='150' y='262'/>"))
            {
                UIAutomationExtensions.DebugMode = true;
                try
                {
                    UIElementLocator locator = StartLocator(new NativeCollectorRecordingOptions());
                    Form[] frame = Application.OpenForms.Cast<Form>().Where(form => form is HiddenForm && form.Visible && Color.Red == form.BackColor).ToArray();

                    Assert.Equal(new[] { new Rectangle(120, 250, 80, 3), new Rectangle(120, 271, 80, 3), new Rectangle(120, 250, 3, 24), new Rectangle(197, 250, 3, 24) },
                        frame.Select(edge => edge.Bounds).ToArray());
                    CloseInspector(locator, 0);
                    Assert.All(frame, edge => Assert.False(edge.Visible));
                }
                finally
                {
                    UIAutomationExtensions.DebugMode = false;
                }
            }
        }
    }
}
