using System;
using System.IO;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;
using Point = MS.RecordPlaybackFramework.Extensions.Point;

namespace RPF.Tests
{
    public class AdvancedFilterTests
    {
        internal static RecordedStep Step(string actionName, params string[] elementNames)
        {
            RecordedStep step = new RecordedStep((MsaaElementInfo)null, actionName, new Point(), DateTime.Now, "Ctrl", null);
            foreach (string name in elementNames)
            {
                MsaaElementInfo element = new MsaaElementInfo();
                element.Name = name;
                step.MsaaElements.Add(element);
            }
            return step;
        }

        internal static string[] Actions(RpfRecordedStepCollection steps)
        {
            string[] actions = new string[steps.Count];
            for (int i = 0; i < steps.Count; i++)
            {
                actions[i] = ((RecordedStep)steps[i]).ActionName;
            }
            return actions;
        }

        private static RpfRecordedStepCollection Apply(string filteringQuery, string outputQuery, params RecordedStep[] steps)
        {
            AdvancedFilterCollection filters = new AdvancedFilterCollection();
            AdvancedFilter filter = new AdvancedFilter("Filter", filteringQuery, outputQuery, AdvancedFilterTypes.Unary);
            filter.IsEnabled = true;
            filters.Add(filter);
            filters.VerifyAdvancedFilterCollectionValid();

            RpfRecordedStepCollection collection = new RpfRecordedStepCollection();
            foreach (RecordedStep step in steps)
            {
                collection.Add(step);
            }
            return filters.ApplyAdvancedFilters(collection);
        }

        [Fact]
        public void UnaryOutputQueryRewritesAFieldOfTheStep()
        {
            RpfRecordedStepCollection result = Apply(
                "STEP_A.ActionName=\"Left button down\"",
                "STEP_A.ActionName=STEP_A.All&STEP_A.ActionName=\"Click\"",
                Step("Left button down", "OK"), Step("Key down"));

            Assert.Equal(new[] { "Click", "Key down" }, Actions(result));
            Assert.Equal("Ctrl", ((RecordedStep)result[0]).KeyModifiers);
            Assert.Equal("OK", ((RecordedStep)result[0]).MsaaElements[0].Name);
        }

        [Fact]
        public void OutputStepsKeepTheAdditionalInfoOfTheStepTheyCopy()
        {
            RpfRecordedStepCollection result = Apply(
                "STEP_A.ActionName=\"Key down\"",
                "STEP_A.ActionName=STEP_A.All&STEP_A.ActionName=\"Type\"",
                new RecordedStep((MsaaElementInfo)null, "Key down", new Point(), DateTime.Now, "Shift", new[] { "H" }));

            Assert.Equal(new[] { "H" }, ((RecordedStep)result[0]).AdditionalInfo());
        }

        [Fact]
        public void BinaryFilterMergesTwoStepsIntoOne()
        {
            RpfRecordedStepCollection result = Apply(
                "STEP_A.ActionName=\"Left button down\"&STEP_B.ActionName=\"Left button up\"&STEP_A.ElementName=STEP_B.ElementName",
                "STEP_A.ActionName=STEP_A.All&STEP_A.ActionName=\"Click\"",
                Step("Left button down", "OK"), Step("Left button up", "OK"),
                Step("Left button down", "OK"), Step("Left button up", "Cancel"));

            Assert.Equal(new[] { "Click", "Left button down", "Left button up" }, Actions(result));
        }

        [Fact]
        public void AWholeStepOutputIsNotChangedByTheClausesAfterIt()
        {
            RpfRecordedStepCollection result = Apply(
                "STEP_A.ActionName=\"Left button down\"&STEP_B.ActionName=\"Left button up\"",
                "STEP_A.ActionName=STEP_A.All&STEP_B.ActionName=\"Released\"",
                Step("Left button down", "OK"), Step("Left button up", "OK"));

            Assert.Equal(new[] { "Left button down", "Released" }, Actions(result));
        }

        [Fact]
        public void NullOutputQueryDeletesAndRelationsSelectTheSteps()
        {
            RecordedStep[] steps = { Step("Mouse move"), Step("Left button down"), Step("Key down") };

            Assert.Equal(new[] { "Left button down", "Key down" }, Actions(Apply("STEP_A.ActionName=\"mouse MOVE\"", null, steps)));
            Assert.Equal(new[] { "Key down" }, Actions(Apply("STEP_A.ActionName!=\"Key down\"", null, steps)));
            Assert.Equal(new[] { "Key down" }, Actions(Apply("STEP_A.ActionName=>\"o\"&STEP_A.ActionName=>\"e\"&STEP_A.ActionName!=\"Key down\"", null, steps)));
            Assert.Equal(new[] { "Mouse move", "Left button down" }, Actions(Apply("STEP_A.ActionName<=\"Key down and up\"", null, steps)));
        }

        [Fact]
        public void ParentTermReadsTheParentElementAndTooDeepATermDoesNotMatch()
        {
            RecordedStep[] steps = { Step("Left button down", "OK", "Save As"), Step("Left button down", "OK", "Open") };

            Assert.Equal(new[] { "Left button down" }, Actions(Apply("STEP_A.Parent.ElementName=\"Save As\"", null, steps)));
            Assert.Equal(2, Apply("STEP_A.Parent.Parent.Parent.ElementName=\"Save As\"", null, steps).Count);
        }

        [Fact]
        public void InvalidClausesAreRefused()
        {
            RecordedStep step = Step("Left button down");
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.ActionName", null, step));
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.ActionName=\"", null, step));
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.Size=\"big\"", null, step));
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.Child.ActionName=\"x\"", null, step));
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.ActionName=\"x\"&STEP_C.ActionName=\"y\"", null, step));
            Assert.Throws<InvalidAdvancedFilterException>(() => Apply("STEP_A.ActionName=\"x\"", "STEP_C.ActionName=\"y\"", step));
        }

        [Fact]
        public void VerifyTypesTheFiltersAndRefusesStepBAlone()
        {
            AdvancedFilterCollection filters = new AdvancedFilterCollection();
            filters.Add(new AdvancedFilter("Unary", "STEP_A.ActionName=\"Mouse move\"&\r\n", "", AdvancedFilterTypes.Binary));
            filters.Add(new AdvancedFilter("Binary", "STEP_A.ActionName=\"x\"", "STEP_A.ActionName=STEP_B.ActionName", AdvancedFilterTypes.Unary));
            filters.VerifyAdvancedFilterCollectionValid();

            Assert.Equal(AdvancedFilterTypes.Unary, filters[0].FilterType);
            Assert.Equal("STEP_A.ActionName=\"Mouse move\"", filters[0].FilteringQuery);
            Assert.Null(filters[0].OutputQuery);
            Assert.Equal(AdvancedFilterTypes.Binary, filters[1].FilterType);

            filters.Add(new AdvancedFilter("StepB", "STEP_B.ActionName=\"x\"", null, AdvancedFilterTypes.Unary));
            Assert.Throws<InvalidAdvancedFilterException>(() => filters.VerifyAdvancedFilterCollectionValid());
        }

        [Fact]
        public void FiltersFileRoundTrip()
        {
            AdvancedFilterCollection filters = new AdvancedFilterCollection();
            AdvancedFilter filter = new AdvancedFilter("MergeClick", "STEP_A.ActionName=\"a\"&STEP_B.ActionName=\"b\"", "STEP_A.ActionName=\"c\"", AdvancedFilterTypes.Binary);
            filter.IsEnabled = true;
            filter.GroupName = "Mouse";
            filter.ElementType = "push button";
            filters.Add(filter);
            filters.Add(new AdvancedFilter("DropMoves", "STEP_A.ActionName=\"Mouse move\"", null, AdvancedFilterTypes.Unary));

            string fileName = Path.GetTempFileName();
            try
            {
                filters.WriteToFile(fileName);
                AdvancedFilterCollection read = AdvancedFilterCollection.ReadFromFile(fileName);

                Assert.Equal(2, read.Count);
                Assert.Equal("MergeClick", read[0].FilterName);
                Assert.Equal(filter.FilteringQuery, read[0].FilteringQuery);
                Assert.Equal(filter.OutputQuery, read[0].OutputQuery);
                Assert.Equal(AdvancedFilterTypes.Binary, read[0].FilterType);
                Assert.True(read[0].IsEnabled);
                Assert.Equal("Mouse", read[0].GroupName);
                Assert.Equal("push button", read[0].ElementType);
                Assert.Equal("DropMoves", read[1].FilterName);
                Assert.False(read[1].IsEnabled);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
