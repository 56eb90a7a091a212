using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCodeGenerator;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using Xunit;

namespace RPF.Tests
{
    public class GlobalizationTests : IDisposable
    {
        private const string FileMenu = ";Name = 'Notepad' && Role = 'window';Name = 'File' && Role = 'menu item'";
        private const string Key = ";File;ManagedString;DIR/notepad.resx;notepad;FileMenu";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "rpf-resources-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A folder of resources: notepad.resx holds "File" (FileMenu) and bytes.
        /// </summary>
        public GlobalizationTests()
        {
            Directory.CreateDirectory(_folder);
            using (ResXResourceWriter writer = new ResXResourceWriter(Path.Combine(_folder, "notepad.resx")))
            {
                writer.AddResource("FileMenu", "File");
                writer.AddResource("Icon", new byte[] { 1, 2 });
            }
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A generator of the steps' globalized code in the format, without frame and region, searching the folder for managed
        /// strings as the dialog sets it up, reporting no errors in message boxes.
        /// </summary>
        private NativeCodeGenerator Generator(CodeFormat format, params string[] queryIds)
        {
            NativeCodeGenerator generator = new NativeCodeGenerator();
            foreach (string queryId in queryIds)
            {
                RecordedStep step = new RecordedStep((MsaaElementInfo)null, "Left button down", new Point(1, 2), DateTime.Now);
                step.MsaaElements.Add(new MsaaElementInfo { Name = "File", QueryId = queryId });
                generator._recordedSteps.Add(step);
            }
            generator.ParametersToGlobalize = new List<string> { "Name" };
            GeneratorOptions options = Options(generator);
            options.ShowErrorMessages = false;
            options.CodeFormat = format;
            options.GeneratePrologEpilog = false;
            options.GenerateQidsInSeparateRegion = false;
            options.GenerateGlobalizedCode = true;
            options.PlocStyle = PlocStyles.Normal;
            options.SearchDirectory = _folder;
            options.ResourceType = ResourceTypes.Managed;
            return generator;
        }

        private static GeneratorOptions Options(NativeCodeGenerator generator)
        {
            return (GeneratorOptions)generator.GeneratorOptions;
        }

        private string Code(string code)
        {
            return code.Replace("\r\n", "\n").Replace(_folder, "DIR");
        }

        [Theory]
        [InlineData(CodeFormat.CSMsaaPlayback, true, "\tstring resKeyFile = @\"" + Key + "\";",
            "\t\tQueryId qidFile = new QueryId(@\";Name = '{0}' && Role = 'window';Name = '{1}' && Role = 'menu item'\", new object[] { langNeutralNotepad, resKeyFile } );")]
        [InlineData(CodeFormat.VBMsaaPlayback, true, "\tDim resKeyFile As String = \"" + Key + "\"",
            "\tPrivate qidFile As New QueryId(\";Name = '{0}' && Role = 'window';Name = '{1}' && Role = 'menu item'\", New Object() { langNeutralNotepad, resKeyFile } )")]
        [InlineData(CodeFormat.NativeCppMsaaPlayback, true, "\tResourceKey resKeyFile = L\"" + Key + "\";",
            "\tQueryId qidFile(L\";Name = '{0}' && Role = 'window';Name = '{1}' && Role = 'menu item'\", langNeutralNotepad, resKeyFile);")]
        [InlineData(CodeFormat.ManagedCppMsaaPlayback, false, "\tString^ resKeyFile = \"" + Key + "\";",
            "Playback::FromPartialQueryId(\";Name = '{0}' && Role = 'window';Name = '{1}' && Role = 'menu item'\", gcnew array <String^> { langNeutralNotepad, resKeyFile } )")]
        [InlineData(CodeFormat.VBScriptMsaaPlayback, false, "\tresKeyFile = \"" + Key + "\"",
            "Playback.FromPartialQueryId(\";Name = 'Notepad' && Role = 'window';Name = '{0}' && Role = 'menu item'\", array (resKeyFile), 1)")]
        [InlineData(CodeFormat.JavaScriptMsaaPlayback, false, "\tresKeyFile = \"" + Key + "\"",
            "Playback.FromPartialQueryId(\";Name = 'Notepad' && Role = 'window';Name = '{0}' && Role = 'menu item'\", new Array (resKeyFile), 1)")]
        [InlineData(CodeFormat.XmlMsaaPlayback, false, "\tresKeyFile = &quot;" + Key + "&quot;;",
            "QueryId=\";Name = '{langNeutralNotepad}' &amp;&amp; Role = 'window';Name = '{resKeyFile}' &amp;&amp; Role = 'menu item'\"")]
        public void KeysFoundInTheDirectoryAreDeclaredAndTheQueryIdsBuiltOnThem(object format, bool region, string declaration, string queryId)
        {
            NativeCodeGenerator generator = Generator((CodeFormat)format, FileMenu);
            Options(generator).GeneratePrologEpilog = true;
            Options(generator).GenerateQidsInSeparateRegion = region;

            string code = Code(generator.GenerateCodeInternal());

            Assert.Contains(declaration + "\n", code);
            Assert.Contains(queryId, code);
            Assert.Matches("The following strings were not globalized:\n\t(///|'') Notepad\n", code);
            if (CodeFormat.XmlMsaaPlayback.Equals(format))
            {
                new XmlDocument().LoadXml(code);
            }
            if (CodeFormat.CSMsaaPlayback.Equals(format))
            {
                Assert.Empty(CompileErrors(code));
            }
        }

        /// <summary>
        /// The errors of C# code compiled against the playback types as the generated code uses them.
        /// </summary>
        private static string[] CompileErrors(string code)
        {
            const string playback = "namespace MS.RecordPlaybackFramework.Playback {" +
                "public class QueryId { public QueryId(string q) {} public QueryId(string q, object[] keys) {} }" +
                "public class LanguageNeutralString { public LanguageNeutralString(string s) {} }" +
                "public static class Playback { public static object FromPartialQueryId(QueryId q) { return q; } public static void Click(object e, int x, int y) {} } }";
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateInMemory = true }, playback, code);
            return results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorNumber + " " + e.ErrorText).ToArray();
        }

        [Fact]
        public void AMissingSearchDirectoryIsReportedAndItsTextsAreNotGlobalized()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.CSMsaaPlayback, FileMenu);
            Options(generator).SearchDirectory = Path.Combine(_folder, "missing");

            string code = Code(generator.GenerateCodeInternal());

            Assert.Contains("Unexpected failure while searching in directory", generator._codeGlobalizer.LastErrorMessages);
            Assert.Contains("Could not find " + Path.Combine(_folder, "missing"), generator._codeGlobalizer.LastErrorMessages);
            Assert.Contains("not globalized:\n\t/// Notepad\n\t/// File\n", code);
        }

        [Fact]
        public void SearchInLocalDatabaseFindsTheKeysOfTheDatabaseBuiltFromAFolder()
        {
            string databaseFile = Path.Combine(_folder, "ResourceKeysDatabase.bin");
            NativeCodeGenerator generator = Generator(CodeFormat.CSMsaaPlayback, FileMenu);
            Options(generator).SearchStrategy = SearchStrategies.InLocalDatabase;
            generator.LoadResourceKeyDatabase(databaseFile, _folder);

            Assert.Contains("\tstring resKeyFile = @\"" + Key + "\";\n", Code(generator.GenerateCodeInternal()));
            Assert.Equal(Environment.MachineName, CodeGlobalizer._resourceKeyDatabase.MachineName);

            // the same directory loads the saved database, another one builds its own
            DateTime built = CodeGlobalizer._resourceKeyDatabase.Date;
            Generator(CodeFormat.CSMsaaPlayback).LoadResourceKeyDatabase(databaseFile, _folder);
            Assert.Equal(new object[] { built, 1 }, new object[] { CodeGlobalizer._resourceKeyDatabase.Date, CodeGlobalizer._resourceKeyDatabase.ResourceKeys.Count });
            string otherDirectory = Directory.CreateDirectory(Path.Combine(_folder, "other")).FullName;
            Generator(CodeFormat.CSMsaaPlayback).LoadResourceKeyDatabase(databaseFile, otherDirectory);
            Assert.Equal(new object[] { otherDirectory, 0 }, new object[] { CodeGlobalizer._resourceKeyDatabase.InitialDirectory, CodeGlobalizer._resourceKeyDatabase.ResourceKeys.Count });
        }

        [Fact]
        public void ADatabaseProgressDialogClosesWhileTheGeneratorDialogIsOpen()
        {
            BuildDatabaseForm progress = new BuildDatabaseForm();
            ManualResetEvent shown = new ManualResetEvent(false);
            progress.Shown += delegate { shown.Set(); };
            Thread progressThread = new Thread(delegate() { progress.ShowDialog(); });
            progressThread.IsBackground = true;
            progressThread.Start();
            shown.WaitOne();

            using (Form generatorDialog = new Form())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                DateTime giveUp = DateTime.Now.AddSeconds(5);
                timer.Tick += delegate
                {
                    if (!progressThread.IsAlive || giveUp < DateTime.Now)
                    {
                        generatorDialog.Close();
                    }
                };
                generatorDialog.Shown += delegate
                {
                    progress.BeginInvoke(new ProgressBarDelegate(progress.Close));
                    timer.Start();
                };
                generatorDialog.ShowDialog();
            }

            Assert.True(progressThread.Join(5000));
        }

        [Fact]
        public void CodeOfAFileIsGlobalizedInTheModulesOfItsModulesInfoFile()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.VBMsaaPlayback, FileMenu);
            Options(generator).GenerateGlobalizedCode = false;
            generator._codeFile = Path.Combine(_folder, "RecordedSteps.vb");
            File.WriteAllText(generator._codeFile, generator.GenerateCodeInternal());
            generator._modulesInfoFile = Path.Combine(_folder, "RecordedSteps.ModulesInfo.xml");
            string module = Path.Combine(_folder, "NotePad.resx");
            File.Move(Path.Combine(_folder, "notepad.resx"), module);
            CodeGlobalizer.WriteModulesInfoToFile(generator._modulesInfoFile, new List<string> { module }, "notepad", _folder);
            Options(generator).SearchStrategy = SearchStrategies.InLoadedModules;
            Options(generator).CodeFormat = CodeFormat.CSMsaaPlayback;

            List<string> modules;
            string targetProcessName, mainModulePath;
            CodeGlobalizer.ReadModulesInfoFromFile(generator._modulesInfoFile, out modules, out targetProcessName, out mainModulePath);
            Assert.Equal(new object[] { module, "notepad" }, new object[] { modules[0], targetProcessName });

            string code = Code(generator.GlobalizeCodeFromFileInternal());

            Assert.Contains("\tDim resKeyFile As String = \"RKB1[notepad];File;ManagedString;$./notepad.resx;NotePad;FileMenu\"\n", code);
            Assert.Contains("Playback.Click(Playback.FromPartialQueryId(\";Name = '{0}' && Role = 'window';Name = '{1}' && Role = 'menu item'\", New String() { langNeutralNotepad, resKeyFile } ), 1, 2)\n", code);
        }

        [Fact]
        public void TheSearchInBoxCompletesPathsWithTabAndKeepsTheFullPathItShortens()
        {
            string longDirectory = Directory.CreateDirectory(Path.Combine(_folder, new string('a', 40))).FullName;
            DirectoryTextBox box = new DirectoryTextBox(75);

            box.Text = Path.Combine(_folder, "aa");
            box.Text += "\t";
            Assert.Equal(longDirectory, box._actualPath);
            Assert.Contains("...", box.Text);

            box.Text = Path.Combine(longDirectory, "typed");
            Assert.Equal(Path.Combine(longDirectory, "typed"), box._actualPath);
        }

        [Fact]
        public void EveryDelimitedStringIsGlobalized()
        {
            string code = Generator(CodeFormat.CSMsaaPlayback)._codeGlobalizer.GlobalizeStrings(";File;Notepad", null, null, null);

            Assert.Contains("\tresKeyFile = \"" + Key + "\";\n", Code(code));
        }

        [Fact]
        public void AnInfKeyOfTheLocalDatabaseKeepsItsType()
        {
            NativeCodeGenerator generator = Generator(CodeFormat.CSMsaaPlayback, FileMenu);
            Options(generator).SearchStrategy = SearchStrategies.InLocalDatabase;
            CodeGlobalizer._resourceKeyDatabase.InitialDirectory = _folder;
            ((ArrayList)typeof(CodeGlobalizer).GetField("_resourceKeysList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Add(";File;INFString;" + Path.Combine(_folder, "setup.inf") + ";setup;FileMenu");
            generator._codeGlobalizer.OptimizeResourceKeyDatabase();
            generator._codeGlobalizer._useResourceKeyDatabase = true;
            generator._codeGlobalizer._resourceKeyDatabaseLoaded.Set();

            Assert.Contains("\tstring resKeyFile = @\";File;INFString;DIR/setup.inf;setup;FileMenu\";\n", Code(generator.GenerateCodeInternal()));
        }

        [Fact]
        public void TheSearchInBoxCompletesWhatIsTypedAfterItShortenedThePath()
        {
            string longDirectory = Directory.CreateDirectory(Path.Combine(_folder, new string('a', 40), "typed")).Parent.FullName;
            DirectoryTextBox box = new DirectoryTextBox(75);
            box.Text = "\t";
            Assert.Equal("", box.Text);

            box.Text = longDirectory + Path.DirectorySeparatorChar;
            box.Text += "ty";
            box.Text += "\t";
            Assert.Equal(Path.Combine(longDirectory, "typed"), box._actualPath);
            Assert.Contains("...", box.Text);
        }

        [Fact]
        public void PseudoLocalizedTextsTurnBackIntoEnglishByTheTable()
        {
            Options(Generator(CodeFormat.CSMsaaPlayback)).PlocStyle = PlocStyles.Classic;
            Assert.Equal("Save As...", CodeGlobalizer.ConvertPseudoLocStringToEnu("[1A2B3][Šàvé Àś... !!!]"));

            string table = Path.Combine(_folder, "PseudoLoc.xml");
            File.WriteAllText(table, "<PseudoLoc><Map From='F' To='Ƒ' /><Map From='i' To='îï' /><Map To='ļ' /></PseudoLoc>");
            CodeGlobalizer._pseudoLocTable.Clear();
            CodeGlobalizer.BuildPseudoLocTable(table);
            Assert.Equal("Fie", CodeGlobalizer.ConvertPseudoLocStringToEnu("[1A2B3][Ƒïļe !!!]"));
            CodeGlobalizer._codeGeneratorOptions.PlocStyle = PlocStyles.Normal;
            Assert.Equal("Ƒïļe", CodeGlobalizer.ConvertPseudoLocStringToEnu("[1A2B3][Ƒïļe !!!]"));
        }
    }
}
