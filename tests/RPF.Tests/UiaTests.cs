using System;
using System.Linq;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using StandInDesktop;
using Xunit;

namespace RPF.Tests
{
    public class UiaTests
    {
        private const string OrdersAndPrint =
            "<Window hwnd='0x600' class='HwndWrapper[Orders;;1]' text='Orders' framework='WPF' automationId='OrdersWindow' left='0' top='0' width='400' height='300'>" +
            "  <Element role='43' name='Save' automationId='saveButton' uiaClass='Button' left='10' top='10' width='80' height='24'/>" +
            "  <Element role='43' name='Close' uiaClass='Button' left='100' top='10' width='80' height='24'/>" +
            "  <Element role='46' name='Country' automationId='countryCombo' uiaClass='ComboBox' state='0x200' left='10' top='50' width='150' height='22'>" +
            "    <Element role='42' name='Country' key='countryText' uiaClass='TextBox' left='10' top='50' width='130' height='22'/>" +
            "  </Element>" +
            "</Window>" +
            "<Window hwnd='0x610' class='Popup' framework='WPF' left='10' top='72' width='150' height='40'>" +
            "  <Element role='33' uiaClass='ListBox' left='10' top='72' width='150' height='40'>" +
            "    <Element role='34' name='France' uiaClass='ListBoxItem' left='10' top='72' width='150' height='20'/>" +
            "  </Element>" +
            "</Window>" +
            "<Window hwnd='0x500' class='#32770' text='Print' left='500' top='100' width='300' height='200'>" +
            "  <Window hwnd='0x501' class='Edit' id='1001' role='42' key='copies' left='520' top='130' width='100' height='22'/>" +
            "  <Window hwnd='0x503' class='Button' id='1' text='OK' role='43' state='0x1' left='520' top='250' width='80' height='24'/>" +
            "  <Window hwnd='0x504' class='Button' id='2' text='Cancel' role='43' left='620' top='250' width='80' height='24'/>" +
            "</Window>";

        private const string Click = "<Down button='Left'/><Up button='Left'/>";

        private static RecordedStep[] RecordWithUia(string input, int expectedSteps)
        {
            NativeCollectorRecordingOptions options = new NativeCollectorRecordingOptions();
            options.AccTechnology = AccTechnology.UIA;
            return StandInDesktopFile.Record(OrdersAndPrint, input, options, expectedSteps);
        }

        [Fact]
        public void RecordingWithUiaNamesElementsByAutomationIdOrControlId()
        {
            RecordedStep[] steps = RecordWithUia(
                "<Move x='20' y='20'/>" + Click + "<Move x='120' y='20'/>" + Click + "<Move x='640' y='260'/>" + Click +
                "<Focus target='countryText'/><Key vk='65'/>", 4);

            MsaaElementInfo save = steps[0].MsaaElements[0];
            Assert.Equal(new[] { "Save", "push button", "saveButton", "Button" }, new[] { save.Name, save.Type, save.AutomationId, save.ClassName });
            Assert.Equal(";AutomationId = 'OrdersWindow';AutomationId = 'saveButton'", save.QueryId);
            Assert.Equal(";AutomationId = 'OrdersWindow';Name = 'Close' && Role = 'push button'", steps[1].MsaaElements[0].QueryId);
            // a Win32 control's automation id is its control id
            Assert.Equal(";Name => 'Print' && ClassName => '#32770';ControlId = '2'", steps[2].MsaaElements[0].QueryId);
            // keys go to the focused element, named by UIA too
            Assert.Equal(AccTechnology.UIA, steps[3].MsaaElements[0]._accTechnology);
        }

        [Fact]
        public void WpfListItemIsFoundUnderTheFocusedComboBox()
        {
            RecordedStep wpf = RecordWithUia("<Focus target='countryText'/><Move x='20' y='80'/>" + Click, 1)[0];
            RecordedStep win32 = RecordWithUia("<Focus target='copies'/><Move x='20' y='80'/>" + Click, 1)[0];

            Assert.Equal(";AutomationId = 'OrdersWindow';AutomationId = 'countryCombo';Name = 'France' && Role = 'list item'", wpf.MsaaElements[0].QueryId);
            // with the focus out of WPF the list item is found in its popup
            Assert.Equal(";AccessibleName = 'Desktop' && ClassName => '#32769';Role = 'list' && ClassName = 'ListBox';Name = 'France' && Role = 'list item'",
                win32.MsaaElements[0].QueryId);
        }

        [Fact]
        public void UiaChildrenOfAWindowAreItsControlsNotTheirWindowObjects()
        {
            using (new StandInDesktopFile(OrdersAndPrint, ""))
            {
                MsaaElementInfo print = MsaaElementInfo.FromWindow(new IntPtr(0x500), AccTechnology.UIA);

                // the disabled OK button is left out unless invisible and unavailable ones are asked for
                MsaaElementInfoCollection children = print.Children(false, MsaaElementInfo.ROLE_UNKNOWN, 0);
                Assert.Equal(new[] { MsaaElementInfo.ROLE_SYSTEM_TEXT, MsaaElementInfo.ROLE_SYSTEM_PUSHBUTTON }, children.Cast<MsaaElementInfo>().Select(child => child.UpdateMsaaRole(false) ? child.RoleInt : 0).ToArray());
                Assert.Equal(2, print.Children(true, MsaaElementInfo.ROLE_SYSTEM_PUSHBUTTON, 0).Count);
            }
        }

        [Fact]
        public void UiaFlagsOfAnElementTheBridgeCannotAnswerForAreFalse()
        {
            using (new StandInDesktopFile(OrdersAndPrint, ""))
            {
                AccessibleUia ok = AccessibleUia.FromPoint(540, 260);
                Assert.Equal(new[] { false, true }, new[] { ok.IsEnabled, ok.IsControlElement });

                // as RpfInterop makes for a null automation element
                AccessibleUia none = new AccessibleUia(null);
                Assert.Equal(new[] { false, false, false }, new[] { none.IsEnabled, none.IsControlElement, none.IsContentElement });
                Assert.Equal(0, none.ProcessId);
            }
        }

        [Fact]
        public void RpfInteropGivesTheUiaQueryIds()
        {
            using (new StandInDesktopFile(OrdersAndPrint, ""))
            {
                string partial;
                string full;

                Assert.Equal(0, new RpfInterop().GenerateQueryIdForUiaElement(Desktop.Current.ElementFromPoint(20, 20),
                    GenerateQueryId.PartialQueryId | GenerateQueryId.FullQueryId, out partial, out full));
                Assert.Equal(";AutomationId = 'OrdersWindow';AutomationId = 'saveButton'", partial);
                Assert.Equal(";Name = 'Desktop' && Role = 'window';AutomationId = 'OrdersWindow';Name = 'Save' && Role = 'push button'", full);

                Assert.Equal(50, new RpfInterop().GenerateQueryIdForUiaElement(null, GenerateQueryId.PartialQueryId, out partial, out full));
            }
        }
    }
}
