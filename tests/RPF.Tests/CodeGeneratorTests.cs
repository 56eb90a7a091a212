using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCodeGenerator;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;

namespace RPF.Tests
{
    public class CodeGeneratorTests
    {
        private const string FileMenu = ";Name = 'Notepad' && Role = 'window';Name = 'File' && Role = 'menu item'";
        private const string Editor = ";Name = 'Notepad' && Role = 'window';Name = 'Text Editor' && Role = 'editable text'";

        /// <summary>
        /// A step as the Listener records it, at (10, 5) of an element with the name and QueryId, milliseconds after noon.
        /// </summary>
        private static RecordedStep Step(string action, string name, string queryId, int milliseconds = 0, string modifiers = "", params string[] additionalInfo)
        {
            RecordedStep step = new RecordedStep((MsaaElementInfo)null, action, new Point(10, 5), new DateTime(2024, 5, 6, 12, 0, 0).AddMilliseconds(milliseconds), modifiers, additionalInfo);
            MsaaElementInfo element = new MsaaElementInfo();
            element.Name = name;
            element.Type = "menu item";
            element.QueryId = queryId;
            step.MsaaElements.Add(element);
            return step;
        }

        /// <summary>
        /// A generator of the steps in the format, without frame and region, reporting no errors in message boxes.
        /// </summary>
        private static NativeCodeGenerator Generator(CodeFormat format, params RecordedStep[] steps)
        {
            NativeCodeGenerator generator = new NativeCodeGenerator();
            foreach (RecordedStep step in steps)
            {
                generator._recordedSteps.Add(step);
            }
            GeneratorOptions options = Options(generator);
            options.ShowErrorMessages = false;
            options.CodeFormat = format;
            options.GeneratePrologEpilog = false;
            options.GenerateQidsInSeparateRegion = false;
            return generator;
        }

        private static GeneratorOptions Options(NativeCodeGenerator generator)
        {
            return (GeneratorOptions)generator.GeneratorOptions;
        }

        private static string Code(NativeCodeGenerator generator)
        {
            return generator.GenerateCodeInternal().Replace("\r\n", "\n");
        }

        [Fact]
        public void LoadedCodeGeneratorPutsTheStepsCSharpCodeOnTheClipboard()
        {
            Assembly rpf = typeof(RpfRecorder).Assembly;
            NativeCodeGenerator generator = (NativeCodeGenerator)new RpfActivator(new Assembly[] { rpf }, rpf, rpf, false).RpfRecorder.LoadedCodeGenerator;
            generator._recordedSteps.Add(Step("Left button down", "File", FileMenu));
            generator._recordedSteps.Add(Step("Key down", "Text Editor", Editor, 0, "Ctrl", "s"));
            Options(generator).ShowErrorMessages = false;

            string code = generator.GenerateCodeInternal();

            Assert.Equal(
                "using System;\nusing System.Threading;\nusing MS.RecordPlaybackFramework.Playback;\n\nclass RecordedSteps\n{\n" +
                "\tstatic void Main()\n\t{\n" +
                "\t#region QueryIds\n" +
                "\t\tQueryId qidFile = new QueryId(@\"" + FileMenu + "\");\n" +
                "\t\tQueryId qidTextEditor = new QueryId(@\"" + Editor + "\");\n" +
                "\t#endregion QueryIds\n\n" +
                "\t\tPlayback.Click(Playback.FromPartialQueryId(qidFile), 10, 5);\n" +
                "\t\tPlayback.TypeString(Playback.FromPartialQueryId(qidTextEditor), @\"s\", @\"Ctrl\");\n" +
                "\t}\n}\n", code.Replace("\r\n", "\n"));
            string clipboardText = null;
            Thread reader = new Thread(delegate() { clipboardText = Clipboard.GetText(); });
            reader.SetApartmentState(ApartmentState.STA);
            reader.Start();
            reader.Join();
            Assert.Equal(code, clipboardText);
        }

        [Theory]
        [InlineData(CodeFormat.CSMsaaPlayback, "Playback.Click(Playback.FromPartialQueryId(@\";Name = 'File'\"), 10, 5, @\"Ctrl\");\nPlayback.TypeString(Playback.FromPartialQueryId(@\";Name = 'File'\"), @\"{F5}\");\nPlayback.MouseWheel(Playback.FromPartialQueryId(@\";Name = 'File'\"), -120);\n")]
        [InlineData(CodeFormat.VBMsaaPlayback, "Playback.Click(Playback.FromPartialQueryId(\";Name = 'File'\"), 10, 5, \"Ctrl\")\nPlayback.TypeString(Playback.FromPartialQueryId(\";Name = 'File'\"), \"{F5}\")\nPlayback.MouseWheel(Playback.FromPartialQueryId(\";Name = 'File'\"), -120)\n")]
        [InlineData(CodeFormat.NativeCppMsaaPlayback, "Click(FromPartialQueryId(L\";Name = 'File'\"), 10, 5, L\"Ctrl\");\nTypeString(FromPartialQueryId(L\";Name = 'File'\"), L\"{F5}\");\nMouseWheel(FromPartialQueryId(L\";Name = 'File'\"), -120);\n")]
        [InlineData(CodeFormat.ManagedCppMsaaPlayback, "Playback::Click(Playback::FromPartialQueryId(\";Name = 'File'\"), 10, 5, \"Ctrl\");\nPlayback::TypeString(Playback::FromPartialQueryId(\";Name = 'File'\"), \"{F5}\");\nPlayback::MouseWheel(Playback::FromPartialQueryId(\";Name = 'File'\"), -120);\n")]
        [InlineData(CodeFormat.VBScriptMsaaPlayback, "Playback.Click Playback.FromPartialQueryId(\";Name = 'File'\"), 10, 5, \"Ctrl\"\nPlayback.TypeString Playback.FromPartialQueryId(\";Name = 'File'\"), \"{F5}\"\nPlayback.MouseWheel Playback.FromPartialQueryId(\";Name = 'File'\"), -120\n")]
        [InlineData(CodeFormat.JavaScriptMsaaPlayback, "Playback.Click(Playback.FromPartialQueryId(\";Name = 'File'\"), 10, 5, \"Ctrl\");\nPlayback.TypeString(Playback.FromPartialQueryId(\";Name = 'File'\"), \"{F5}\");\nPlayback.MouseWheel(Playback.FromPartialQueryId(\";Name = 'File'\"), -120);\n")]
        [InlineData(CodeFormat.PerlScriptMsaaPlayback, "$playback->Click($playback->FromPartialQueryId(\";Name = 'File'\"), 10, 5, \"Ctrl\");\n$playback->TypeString($playback->FromPartialQueryId(\";Name = 'File'\"), \"{F5}\");\n$playback->MouseWheel($playback->FromPartialQueryId(\";Name = 'File'\"), -120);\n")]
        [InlineData(CodeFormat.XmlMsaaPlayback, "<Step Action=\"Click\" QueryId=\";Name = 'File'\" X=\"10\" Y=\"5\" Modifiers=\"Ctrl\" />\n<Step Action=\"TypeString\" QueryId=\";Name = 'File'\" Keys=\"{F5}\" />\n<Step Action=\"MouseWheel\" QueryId=\";Name = 'File'\" Delta=\"-120\" />\n")]
        public void EachFormatWritesTheCallsInItsOwnWords(object format, string expected)
        {
            NativeCodeGenerator generator = Generator((CodeFormat)format, Step("Left button down", "File", ";Name = 'File'", 0, "Ctrl"),
                Step("Key down", "File", ";Name = 'File'", 0, "", "{F5}"), Step("Mouse wheel", "File", ";Name = 'File'", 0, "", "-120"));

            Assert.Equal(expected, Code(generator));
        }

        [Theory]
        [InlineData(CodeFormat.CSMsaaPlayback)]
        [InlineData(CodeFormat.VBMsaaPlayback)]
        [InlineData(CodeFormat.NativeCppMsaaPlayback)]
        public void GlobalizerFindsEveryFromPartialQueryIdLiteral(object format)
        {
            NativeCodeGenerator generator = Generator((CodeFormat)format, Step("Left button down", "File", FileMenu),
                Step("Key down", "Text Editor", Editor, 0, "", "a"), Step("Right button down", "OK", ";Name = 'OK'"));
            Options(generator).GeneratePrologEpilog = true;

            string code = generator.GenerateCodeInternal();
            generator._codeGlobalizer.GlobalizeExistingCode(code, new string[] { "FromPartialQueryId" }, new List<string> { "Name" }, new List<string>(), null, null);

            Assert.Equal(new int[] { 0, 1, 2 }, CodeGlobalizer._globalizationTable.SelectMany(info => info._queryIdIndexes).Distinct().OrderBy(index => index));
            Assert.Equal(new string[] { "File", "Notepad", "OK", "Text Editor" },
                CodeGlobalizer._globalizationTable.Select(info => info._Phrases[0]._actualString.Replace("[FFFFF][", "").TrimEnd(']')).OrderBy(name => name));
        }

        [Fact]
        public void RegionDeclaresEachQueryIdOnceForTheCallsToUseByName()
        {
            RecordedStep[] steps = { Step("Left button down", "File", FileMenu), Step("Left button down", "Text Editor", Editor),
                Step("Left button down", "File", FileMenu), Step("Left button down", "File", ";Name = 'File' && Role = 'push button'") };
            NativeCodeGenerator generator = Generator(CodeFormat.NativeCppMsaaPlayback, steps);
            Options(generator).GenerateQidsInSeparateRegion = true;

            string calls = "\nClick(FromPartialQueryId(qidFile), 10, 5);\nClick(FromPartialQueryId(qidTextEditor), 10, 5);\n" +
                "Click(FromPartialQueryId(qidFile), 10, 5);\nClick(FromPartialQueryId(qidFile2), 10, 5);\n";
            Assert.Equal("\t#pragma region QueryIds\n\tQueryId qidFile(L\"" + FileMenu + "\");\n\tQueryId qidTextEditor(L\"" + Editor + "\");\n" +
                "\tQueryId qidFile2(L\";Name = 'File' && Role = 'push button'\");\n\t#pragma endregion QueryIds\n" + calls, Code(generator));
            Options(generator).GenerateDefineQIdForNative = true;
            Assert.Equal("\t#pragma region QueryIds\n#define qidFile L\"" + FileMenu + "\"\n#define qidTextEditor L\"" + Editor + "\"\n" +
                "#define qidFile2 L\";Name = 'File' && Role = 'push button'\"\n\t#pragma endregion QueryIds\n" + calls, Code(generator));
        }

        [Fact]
        public void QueryIdsOnlyGivesOnlyTheQueryIdsRegion()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.VBMsaaPlayback, Step("Left button down", "File", FileMenu), Step("Key down", "Text Editor", Editor, 0, "", "a"));
            Options(generator).GeneratePrologEpilog = true;
            NativeCodeGenerator.QueryIdsOnly = true;
            try
            {
                Assert.Equal("\t#Region \"QueryIds\"\n\tPrivate qidFile As New QueryId(\"" + FileMenu + "\")\n\tPrivate qidTextEditor As New QueryId(\"" + Editor + "\")\n\t#End Region \n",
                    Code(generator));
            }
            finally
            {
                NativeCodeGenerator.QueryIdsOnly = false;
            }
        }

        [Fact]
        public void EveryPlayedBackActionHasItsCallAndTheOtherStepsNone()
        {
            string[] actions = { "Left button down", "Left button up", "Left button double click", "Right button down", "Right button up",
                "Start dragging", "Mouse move", "Stop dragging", "Focus change" };
            NativeCodeGenerator generator = Generator(CodeFormat.JavaScriptMsaaPlayback, actions.Select(action => Step(action, "File", ";Name = 'File'")).ToArray());

            Assert.Equal(new string[] { "Click", "DoubleClick", "RightClick", "StartDragging", "StopDragging" },
                Regex.Matches(Code(generator), @"Playback\.(\w+)\(Playback").Cast<Match>().Select(match => match.Groups[1].Value));
        }

        [Fact]
        public void TagsAndScreenElementChangeTheCallLines()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.CSMsaaPlayback, Step("Left button double click", "File", ";Name = 'File'"));
            Options(generator).PlacementOfTagForQId = GenerateTagForQidOptions.InComment;
            Assert.Equal("// Left button double click on \"File\" (menu item)\nPlayback.DoubleClick(Playback.FromPartialQueryId(@\";Name = 'File'\"), 10, 5);\n", Code(generator));

            Options(generator).PlacementOfTagForQId = GenerateTagForQidOptions.None;
            Options(generator).UseScreenElement = true;
            Assert.Equal("ScreenElement.FromPartialQueryId(@\";Name = 'File'\").DoubleClick(10, 5);\n", Code(generator));
        }

        [Fact]
        public void PreserveDelaysSleepsTheTimeBetweenTheSteps()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.VBScriptMsaaPlayback, Step("Left button down", "File", ";Name = 'File'", 1900),
                Step("Left button down", "File", ";Name = 'File'", 1900), Step("Left button down", "File", ";Name = 'File'", 3150));
            Options(generator).PreserveDelays = true;

            Assert.Equal(new string[] { "WScript.Sleep 1250" }, Code(generator).Split('\n').Where(line => line.Contains("Sleep")));
        }

        [Fact]
        public void SendKeysJoinsConsecutiveKeysWithTheirModifiers()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.CSMsaaPlayback, Step("Key down", "Text Editor", Editor, 0, "Ctrl", "s"),
                Step("Key up", "Text Editor", Editor, 0, "Ctrl", "s"), Step("Key down", "Text Editor", Editor, 0, "", "a"),
                Step("Key down", "Text Editor", Editor, 0, "Ctrl+Alt+Shift", "{ENTER}"), Step("Key down", "Text Editor", Editor, 0, "Win", "r"),
                Step("Key down", "Text Editor", Editor, 0, "", "b"), Step("Left button down", "File", FileMenu), Step("Key down", "Text Editor", Editor, 0, "", "c"));
            Options(generator).GenerateSendKeys = true;

            Assert.Equal(new string[] { "SendKeys(@\"^sa^%+{ENTER}\")", "TypeString(@\"r\", @\"Win\")", "SendKeys(@\"b\")", "Click(10, 5)", "SendKeys(@\"c\")" },
                Regex.Matches(Code(generator), @"Playback\.(\w+)\(Playback\.FromPartialQueryId\(@""[^""]*""\), (.*)\);").Cast<Match>()
                    .Select(match => match.Groups[1].Value + "(" + match.Groups[2].Value + ")"));
        }

        [Theory]
        [InlineData(CodeFormat.CSMsaaPlayback)]
        [InlineData(CodeFormat.VBScriptMsaaPlayback)]
        [InlineData(CodeFormat.NativeCppMsaaPlayback)]
        [InlineData(CodeFormat.JavaScriptMsaaPlayback)]
        [InlineData(CodeFormat.PerlScriptMsaaPlayback)]
        [InlineData(CodeFormat.XmlMsaaPlayback)]
        public void QueryIdsKeepTheirQuotesAndDelimiters(object format)
        {
            string queryId = "|Name = 'Say \"hi\" \\ $x @y <&>;' && Role = 'push button'|Name = 'It''s'";
            string code = Code(Generator((CodeFormat)format, Step("Left button down", "Say", queryId)));

            string literal = Regex.Match(code, "FromPartialQueryId\\([@L]?\"(.*)\"\\), 10").Groups[1].Value;
            if (CodeFormat.XmlMsaaPlayback.Equals(format))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(code);
                literal = document.DocumentElement.GetAttribute("QueryId");
            }
            else if (CodeFormat.CSMsaaPlayback.Equals(format) || CodeFormat.VBScriptMsaaPlayback.Equals(format))
            {
                Assert.Matches("^(?:[^\"]|\"\")*$", literal);
                literal = literal.Replace("\"\"", "\"");
            }
            else
            {
                string plainCharacter = CodeFormat.PerlScriptMsaaPlayback.Equals(format) ? "[^\"\\\\$@]" : "[^\"\\\\]";
                Assert.Matches("^(?:" + plainCharacter + "|\\\\.)*$", literal);
                literal = Regex.Unescape(literal);
            }
            Assert.Equal(queryId, literal);
        }
    }
}
