using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.RpfNativeAggregator;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;

namespace RPF.Tests
{
    public class AggregatorTests
    {
        private static readonly string DefaultFiltersFile =
            Path.Combine(Path.GetDirectoryName(typeof(RpfRecorder).Assembly.Location), "AdvancedFilters.raf");

        private static RecordedStep Step(string actionName, string element)
        {
            RecordedStep step = AdvancedFilterTests.Step(actionName, element);
            step.MsaaElements[0].QueryId = ";Name = '" + element + "'";
            return step;
        }


        private static T Find<T>(Control dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The recorder with RPF's aggregator holding AdvancedFilters.raf, loaded as RpfMain loads it.
        /// </summary>
        private static RpfRecorder NewRecorder(StepsUpdatedSink sink, out NativeAggregator aggregator)
        {
            Assembly rpf = typeof(RpfRecorder).Assembly;
            RpfRecorder recorder = new RpfActivator(new Assembly[0], rpf, null, false).RpfRecorder;
            recorder.RecordedStepsUpdated += new RecordedStepsUpdatedEventHandler(sink.OnRecordedStepsUpdated);
            aggregator = (NativeAggregator)recorder.LoadedAggregator;
            using (UIAdvancedFilters dialog = new UIAdvancedFilters())
            {
                dialog.UIAdvancedFiltersSupport.OpenAdvancedFiltersFile(DefaultFiltersFile);
                aggregator.AdvancedFilters = dialog.UIAdvancedFiltersSupport.AdvancedFilters;
            }
            return recorder;
        }

        /// <summary>
        /// The dialog over the default filters, shown without blocking: the list only selects items once it has a handle.
        /// </summary>
        private static UIAdvancedFilters NewDialog()
        {
            UIAdvancedFilters dialog = new UIAdvancedFilters();
            dialog.UIAdvancedFiltersSupport.InitAdvancedFilters(AdvancedFilterCollection.ReadFromFile(DefaultFiltersFile));
            dialog.Show();
            dialog.InitializeDialog();
            return dialog;
        }

        [Fact]
        public void DefaultFiltersApplyToTheFinalizedStepsAfterStop()
        {
            StepsUpdatedSink sink = new StepsUpdatedSink();
            NativeAggregator aggregator;
            RpfRecorder recorder = NewRecorder(sink, out aggregator);
            RecordedStep[] steps = { Step("Key down", "Edit"), Step("Mouse move", "OK"), Step("Left button down", "OK"),
                Step("Left button up", "OK"), Step("Left button down", "OK"), Step("Left button up", "Cancel"), Step("Key up", "Edit") };

            recorder.StartRecording(null);
            foreach (RecordedStep step in steps)
            {
                recorder.AddStep(step);
            }
            sink.WaitFor(steps.Length);
            recorder.StopRecording();
            recorder.InitFinalizedRecordedStepsCollection(aggregator.ApplyRules(recorder.GetFinalizedRecordedSteps));

            Assert.Equal(new[] { "Key down", "Left button down", "Left button down", "Left button up", "Key up" },
                AdvancedFilterTests.Actions(recorder.GetFinalizedRecordedSteps));
            aggregator.AdvancedFilters = null;
            Assert.Equal(5, aggregator.ApplyRules(recorder.GetFinalizedRecordedSteps).Count);
        }

        [Fact]
        public void RulesAppliedOnTheFlyReportTheAggregatedStepsFromTheInsertIndex()
        {
            StepsUpdatedSink sink = new StepsUpdatedSink();
            NativeAggregator aggregator;
            RpfRecorder recorder = NewRecorder(sink, out aggregator);
            recorder.ApplyAggregatorRulesOnFly = true;

            recorder.StartRecording(null);
            RecordedStep[] steps = { Step("Key down", "Edit"), Step("Mouse move", "OK"), Step("Left button down", "OK"), Step("Left button up", "OK") };
            for (int i = 0; i < steps.Length; i++)
            {
                recorder.AddStep(steps[i]);
                sink.WaitFor(i + 1);
            }
            List<RecordedStepsUpdatedEventArgs> events = sink.WaitFor(steps.Length);
            recorder.StopRecording();

            Assert.All(events, e => Assert.True(e.AggregatorRulesApplied));
            Assert.Equal(new[] { 0, 1, 1, 1 }, events.ConvertAll(e => e.InsertIndex).ToArray());
            Assert.Equal(new[] { "Key down" }, AdvancedFilterTests.Actions(events[0].UpdatedSteps));
            Assert.Empty(events[1].UpdatedSteps);
            Assert.Equal(new[] { "Left button down" }, AdvancedFilterTests.Actions(events[2].UpdatedSteps));
            Assert.Equal(new[] { "Left button down" }, AdvancedFilterTests.Actions(events[3].UpdatedSteps));
            Assert.Equal(new[] { "Key down", "Left button down" }, AdvancedFilterTests.Actions(recorder.GetFinalizedRecordedSteps));
        }

        [Fact]
        public void DialogCommandsEditTheFilters()
        {
            using (UIAdvancedFilters dialog = NewDialog())
            {
                UIAdvancedFiltersSupport support = dialog.UIAdvancedFiltersSupport;
                ListView list = Find<ListView>(dialog, "listViewFilterNames");

                support.AddNewFilter();
                Assert.Equal(new[] { "NewFilter", "Unknown", "Unknown" },
                    new[] { list.Items[3].Text, list.Items[3].SubItems[1].Text, list.Items[3].SubItems[2].Text });
                Assert.Equal(3, list.SelectedIndices[0]);

                support.UpdateFilterName(3, "DropFocusChanges");
                support.UpdateFilterName(3, null);
                Assert.Equal("DropFocusChanges", support.AdvancedFilters[3].FilterName);
                Assert.Equal("DropFocusChanges", list.Items[3].Text);

                list.Items[3].Checked = true;
                Assert.True(support.AdvancedFilters[3].IsEnabled);

                support.MoveSelectedFilterDown(3);
                support.MoveSelectedFilterUp(0);
                Assert.Equal("DropMouseMoves", support.AdvancedFilters[0].FilterName);
                Assert.Equal("DropFocusChanges", support.AdvancedFilters[3].FilterName);
                support.MoveSelectedFilterUp(3);
                Assert.Equal("DropFocusChanges", list.Items[2].Text);
                Assert.Equal(2, list.SelectedIndices[0]);
                support.MoveSelectedFilterDown(0);
                Assert.Equal(new[] { "MergeLeftClick", "DropMouseMoves" }, new[] { list.Items[0].Text, list.Items[1].Text });

                support.DeleteFilter(2);
                Assert.Equal(3, support.AdvancedFilters.Count);
                Assert.Equal("DropKeyUpInEdits", list.Items[2].Text);
                Assert.Equal(1, list.SelectedIndices[0]);
            }
        }

        [Fact]
        public void ArrangingByGroupOrTypeMakesOneGroupPerHeader()
        {
            using (UIAdvancedFilters dialog = NewDialog())
            {
                ListView list = Find<ListView>(dialog, "listViewFilterNames");

                dialog.UIAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.ByGroup);
                Assert.Equal(new[] { "Mouse", "Keyboard" }, Headers(list));
                Assert.Same(list.Items[0].Group, list.Items[1].Group);
                Assert.Same(list.Groups[1], list.Items[2].Group);

                dialog.UIAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.InOrder);
                Assert.Empty(list.Groups);
                dialog.UIAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.ByType);
                Assert.Equal(new[] { "", "editable text" }, Headers(list));
                Assert.Same(list.Groups[1], list.Items[2].Group);
            }
        }

        private static string[] Headers(ListView list)
        {
            string[] headers = new string[list.Groups.Count];
            for (int i = 0; i < headers.Length; i++)
            {
                headers[i] = list.Groups[i].Header;
            }
            return headers;
        }

        private static string[] Items(ListBox listBox)
        {
            string[] items = new string[listBox.Items.Count];
            listBox.Items.CopyTo(items, 0);
            return items;
        }

        [Fact]
        public void CodeSenseFollowsWhatIsTyped()
        {
            using (UIAdvancedFilters dialog = NewDialog())
            {
                TextBox filtering = Find<TextBox>(dialog, "textBoxFilteringQuery");
                TextBox output = Find<TextBox>(dialog, "textBoxOutputQuery");
                ListBox filteringSense = Find<ListBox>(dialog, "listBoxFilteringQueryCodeSense");
                ListBox outputSense = Find<ListBox>(dialog, "listBoxOutputQueryCodeSense");

                filtering.Text = "";
                Assert.Equal(new[] { "STEP_A", "STEP_B" }, Items(filteringSense));
                filteringSense.SelectedIndex = 0;
                Assert.Equal("STEP_A.", filtering.Text);
                Assert.Equal("Parent", filteringSense.Items[0]);
                Assert.DoesNotContain("All", Items(filteringSense));
                Assert.Equal(13, filteringSense.Items.Count);

                filteringSense.SelectedItem = "ActionName";
                Assert.Equal(new[] { "!=", "<=", "=>", "=" }, Items(filteringSense));
                filteringSense.SelectedItem = "=";
                Assert.Equal("\"Left button down\"", filteringSense.Items[0]);
                Assert.Contains("\"Mouse move\"", Items(filteringSense));
                Assert.Equal(18, filteringSense.Items.Count);
                Assert.Equal("STEP_B", filteringSense.Items[17]);

                filteringSense.SelectedItem = "\"Key up\"";
                Assert.Equal(new[] { "&" }, Items(filteringSense));
                filteringSense.SelectedIndex = 0;
                Assert.Equal("STEP_A.ActionName=\"Key up\"&\r\n", filtering.Text);
                Assert.Equal(new[] { "STEP_A", "STEP_B" }, Items(filteringSense));
                Assert.Equal("STEP_A.ActionName=\"Key up\"&", dialog.UIAdvancedFiltersSupport.AdvancedFilters[0].FilteringQuery);

                output.Text = "STEP_A.";
                Assert.Contains("All", Items(outputSense));
                Assert.DoesNotContain("Parent", Items(outputSense));
                output.Text = "STEP_A.ElementName";
                Assert.Equal(new[] { "=" }, Items(outputSense));
                output.Text = "STEP_A.ElementName=STEP_A.ElementName";
                Assert.Equal(new[] { "&", "+" }, Items(outputSense));
                output.Text += "+";
                Assert.Equal(new[] { "STEP_A", "STEP_B" }, Items(outputSense));

                Find<ListView>(dialog, "listViewFilterNames").SelectedIndices.Clear();
                filtering.Text = "";
                Assert.False(filteringSense.Enabled);
                Assert.Empty(filteringSense.Items);
            }
        }
            /// <summary>
        /// Shows the dialog modally, as RpfMain does, and clicks the button once it is shown.
        /// </summary>
        private static DialogResult ShowAndClick(string buttonName)
        {
            using (UIAdvancedFilters dialog = new UIAdvancedFilters())
            {
                dialog.UIAdvancedFiltersSupport.InitAdvancedFilters(AdvancedFilterCollection.ReadFromFile(DefaultFiltersFile));
                dialog.InitializeDialog();
                dialog.Shown += delegate { Find<Button>(dialog, buttonName).PerformClick(); };
                return dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Answers the modal windows that open on the test's thread as a user would: the file dialog with the file, a message with OK.
        /// </summary>
        private static Timer AnswerModalWindows(string fileName, List<string> messages)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            List<Form> answered = new List<Form>();
            timer.Tick += delegate
            {
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    if (form is UIAdvancedFilters || !form.Visible || answered.Contains(form))
                    {
                        continue;
                    }
                    answered.Add(form);
                    ComboBox fileNameBox = AllControls(form).OfType<ComboBox>().FirstOrDefault(box => ComboBoxStyle.DropDown == box.DropDownStyle);
                    if (null == fileNameBox)
                    {
                        messages.Add(form.Text);
                        form.DialogResult = DialogResult.OK;
                        continue;
                    }
                    fileNameBox.Text = fileName;
                    AllControls(form).OfType<Button>().First(button => "Open" == button.Text).PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                {
                    yield return grandChild;
                }
            }
        }

        [Fact]
        public void ARefusedFiltersFileLeavesNoFiltersAtStartAndTheDialogWithTheFiltersItHad()
        {
            string refused = Path.Combine(Path.GetTempPath(), "rpf-refused-" + Guid.NewGuid().ToString("N") + ".raf");
            File.WriteAllText(refused, "<Root><KeyDownC FilteringQuery=\"STEP_C.ActionName=&quot;Key down&quot;\" OutputQuery=\"\" FilterType=\"Unary\" IsEnabled=\"True\" Group=\"\" ElementType=\"\" /></Root>");
            List<string> messages = new List<string>();
            try
            {
                using (AnswerModalWindows(refused, messages))
                using (UIAdvancedFilters dialog = NewDialog())
                {
                    UIAdvancedFiltersSupport support = dialog.UIAdvancedFiltersSupport;
                    AdvancedFilterCollection filters = support.AdvancedFilters;
                    // under Mono a modal window may end at once after an earlier test's; Load is then clicked again
                    for (int load = 0; load < 3 && 0 == messages.Count; load++)
                    {
                        support.OpenAdvancedFiltersFile();
                    }
                    Assert.Equal(new[] { "Invalid Advanced Filter" }, messages);
                    Assert.Same(filters, support.AdvancedFilters);

                    using (UIAdvancedFilters atStart = new UIAdvancedFilters())
                    {
                        atStart.UIAdvancedFiltersSupport.OpenAdvancedFiltersFile(refused);
                        Assert.Null(atStart.UIAdvancedFiltersSupport.AdvancedFilters);
                    }
                }
                Assert.Equal(new[] { "Invalid Advanced Filter", "Invalid Advanced Filter" }, messages);
            }
            finally
            {
                File.Delete(refused);
            }
        }

        [Fact]
        public void CloseWithAnInvalidFilterKeepsTheDialogOpen()
        {
            using (AnswerModalWindows(null, new List<string>()))
            using (UIAdvancedFilters dialog = NewDialog())
            {
                dialog.UIAdvancedFiltersSupport.AdvancedFilters[0].OutputQuery = "STEP_C.ActionName=\"x\"";
                Find<Button>(dialog, "buttonClose").PerformClick();
                Assert.True(dialog.Visible);
            }
        }

        [Fact]
        public void CloseWithValidFiltersHandsThemBackAndCancelDoesNot()
        {
            Assert.Equal(DialogResult.OK, ShowAndClick("buttonClose"));
            Assert.Equal(DialogResult.Cancel, ShowAndClick("buttonCancel"));
        }
    }
}
