using System;
using Accessibility;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using StandInDesktop;
using Xunit;
using Point = MS.RecordPlaybackFramework.Extensions.Point;

namespace RPF.Tests
{
    public class QueryIdTests
    {
        private const string Editor =
            "<Window hwnd='0x100' class='Notepad' text='Notes' left='0' top='0' width='400' height='300'>" +
            "  <Element role='2' name='Application' left='0' top='20' width='400' height='20'>" +
            "    <Element role='12' name='File' left='0' top='20' width='40' height='20'/>" +
            "  </Element>" +
            "  <Window hwnd='0x102' class='ToolbarWindow32' id='59392' role='22' left='0' top='40' width='400' height='20'>" +
            "    <Element role='43' name='Bold' left='100' top='40' width='20' height='20'/>" +
            "    <Element role='43' left='120' top='40' width='20' height='20'/>" +
            "  </Window>" +
            "  <Window hwnd='0x101' class='Edit' id='257' name='textEditor' role='42' left='0' top='60' width='400' height='240'/>" +
            "</Window>" +
            "<Window hwnd='0x200' class='#32768' role='11' left='0' top='40' width='90' height='20'>" +
            "  <Element role='12' name='Open...' left='0' top='40' width='90' height='20'/>" +
            "</Window>" +
            "<Window hwnd='0x300' class='#32770' text='Save As' left='500' top='0' width='300' height='200'>" +
            "  <Window hwnd='0x303' class='ComboBox' id='1136' text='Type' role='46' left='510' top='10' width='200' height='60'>" +
            "    <Element role='33' name='Type' left='510' top='30' width='200' height='40'>" +
            "      <Element role='34' name='All Files' left='510' top='50' width='200' height='20'/>" +
            "    </Element>" +
            "  </Window>" +
            "</Window>";

        private static string PartialQueryId(int x, int y)
        {
            string partial;
            string full;
            Assert.Equal(0, new RpfInterop().GenerateQueryIdForMsaaElement(
                Desktop.Current.ElementFromPoint(x, y), 0, GenerateQueryId.PartialQueryId, out partial, out full));
            Assert.Null(full);
            return partial;
        }

        [Fact]
        public void RpfInteropGivesThePartialAndFullQueryIds()
        {
            using (new StandInDesktopFile(Editor, ""))
            {
                IAccessible bold = Desktop.Current.ElementFromPoint(105, 45);
                string partial;
                string full;

                Assert.Equal(0, new RpfInterop().GenerateQueryIdForMsaaElement(bold, 0, GenerateQueryId.FullQueryId, out partial, out full));
                Assert.Null(partial);
                Assert.Equal(";Name = 'Desktop' && Role = 'window';Name = 'Notes' && Role = 'window';ControlId = '59392';" +
                    "Role = 'tool bar' && ClassName = 'ToolbarWindow32';Name = 'Bold' && Role = 'push button'", full);

                Assert.Equal(";Name => 'Notes' && ClassName => 'Notepad';ControlId = '59392';Name = 'Bold' && Role = 'push button'", PartialQueryId(105, 45));
                Assert.Equal(50, new RpfInterop().GenerateQueryIdForMsaaElement(null, 0, GenerateQueryId.PartialQueryId, out partial, out full));
            }
        }

        [Fact]
        public void QueryIdRulesNameTheElementByItsWindowsAndNeighbours()
        {
            using (new StandInDesktopFile(Editor, ""))
            {
                // a nameless element is found next to its previous named sibling
                Assert.Equal(";Name => 'Notes' && ClassName => 'Notepad';ControlId = '59392';Name = 'Bold' && Role = 'push button';" +
                    "[NextTo]Role = 'push button' && ClassName = 'ToolbarWindow32'", PartialQueryId(125, 45));
                // a WinForms-like control (control id = handle) is found by its control name
                Assert.Equal(";Name => 'Notes' && ClassName => 'Notepad';ControlName = 'textEditor';Role = 'editable text'", PartialQueryId(50, 100));
                // menu items: under the menu bar, and in a popup menu
                Assert.Equal(";Name => 'Notes' && ClassName => 'Notepad';Name = 'Application' && Role = 'menu bar';Name = 'File' && Role = 'menu item'", PartialQueryId(10, 25));
                Assert.Equal(";AccessibleName = 'Desktop' && ClassName => '#32769';Name = 'Open...' && Role = 'menu item'", PartialQueryId(10, 45));
            }
        }

        [Fact]
        public void ComboBoxItemGetsTheExpandLiteralAndWindowQueryId()
        {
            using (new StandInDesktopFile(Editor, ""))
            {
                RecordedStep step = new RecordedStep(MsaaElementInfo.FromPoint(600, 60, AccTechnology.MSAA), "", new Point(), DateTime.Now);
                step.RecordingOptions = new NativeCollectorRecordingOptions();
                step.UpdateRecordedStep();
                step.GenerateFullQueryId();

                Assert.Equal("<Name => 'Save As' && ClassName => '#32770';ControlId = '1136';Role = 'combo box'<Name = 'Type' && Role = 'list'<Name = 'All Files' && Role = 'list item'",
                    step.MsaaElements[0].QueryId);
                // the combo box keeps the literal that expands it: found by its control id
                Assert.EndsWith(";ControlId = '1136';Role = 'combo box'", step.MsaaElements[2].QueryId);
                Assert.Equal(";[Window] Name = 'Save As' && ClassName = '#32770';[Window] Name = 'Type' && ClassName = 'ComboBox';Name = 'All Files' && Role = 'list item'",
                    step._msaaElementInfo.QueryIdWindow);
            }
        }
    }
}
