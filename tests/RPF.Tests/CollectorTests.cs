using System;
using System.Reflection;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;

namespace RPF.Tests
{
    public class CollectorTests
    {
        [Fact]
        public void ActivatorLoadsTheNativeCollectorFromRpf()
        {
            Assembly rpf = typeof(RpfRecorder).Assembly;
            RpfRecorder recorder = new RpfActivator(new Assembly[] { rpf }, rpf, rpf, false).RpfRecorder;

            Assert.Single(recorder.LoadedCollectors);
            Assert.Equal("Native Collector", ((IRpfCollector)recorder.LoadedCollectors[0]).Name);
        }

        [Fact]
        public void ActionStringsComeFromRpfMainResources()
        {
            ActionString.LoadActionStrings();

            Assert.Equal("Left button down", ActionString.LeftButtonDown);
            Assert.Equal("Stop dragging", ActionString.StopDragging);
            Assert.Equal("Verify", ActionString.Verify);
        }

        [Theory]
        [InlineData("WindowsForms10.BUTTON.app.0.2bf8098_r11_ad1", "WindowsForms10.BUTTON.app.0.2bf8098_r11_ad1")]
        [InlineData("WindowsForms10.Window.8.app.0.33c0d9d", "WindowsForms10.Window.8.app")]
        [InlineData("Afx:400000:8:10011:0:0", "Afx:")]
        [InlineData("HwndWrapper[Project;2;#c1230ecf]", "HwndWrapper[Project")]
        [InlineData("Notepad", "Notepad")]
        public void FixDynamicClassNameStripsTheDynamicParts(string className, string expected)
        {
            Assert.Equal(expected, RecordedStep.FixDynamicClassName(className));
        }

        [Fact]
        public void QueryIdConvertsToScreenIdAndBack()
        {
            Assert.Equal(";Name = 'Save' && Role = 'dialog';Name = 'OK'",
                UIAutomationExtensions.ConvertQueryIdToScreenId(";Name = 'Save' && Role = 'dialog';Name = 'OK';").ToString());
            Assert.Equal("<A = 'x;y'<B", UIAutomationExtensions.ConvertQueryIdToScreenId("|A = 'x;y'|B").ToString());
            Assert.Null(UIAutomationExtensions.ConvertQueryIdToScreenId(""));
        }
    }
}
