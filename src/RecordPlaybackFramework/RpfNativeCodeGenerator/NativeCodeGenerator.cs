using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// RPF's code generator: playback code for the recorded steps in the format its dialog chooses, placed on the clipboard.
    /// </summary>
    internal class NativeCodeGenerator : MarshalByRefObject, IRpfCodeGenerator
    {
        #region Member data

        private const string NewLine = "\r\n";
        private const string QueryIdsRegion = "QueryIds";
        private const string SendKeysAction = "SendKeys";
        private const string FromPartialQueryId = "FromPartialQueryId";
        private const string PseudoLocFileName = "PseudoLoc.xml";
        private const string ResourceKeyDatabaseFileName = "ResourceKeysDatabase.bin";
        private const string ModulesInfoFileName = "RecordedSteps.ModulesInfo.xml";

        /// <summary>
        /// The SendKeys prefixes of the key modifiers the Listener records (its Win has none).
        /// </summary>
        private static readonly Dictionary<string, string> SendKeysModifiers = new Dictionary<string, string>
        {
            { "Ctrl", "^" }, { "Alt", "%" }, { "Shift", "+" }
        };

        /// <summary>
        /// The code formats of the files whose code is globalized, by their extensions.
        /// </summary>
        private static readonly Dictionary<string, CodeFormat> CodeFileFormats = new Dictionary<string, CodeFormat>(StringComparer.OrdinalIgnoreCase)
        {
            { ".cs", CodeFormat.CSMsaaPlayback }, { ".vb", CodeFormat.VBMsaaPlayback }, { ".cpp", CodeFormat.NativeCppMsaaPlayback }, { ".h", CodeFormat.NativeCppMsaaPlayback }
        };

        internal CodeGlobalizer _codeGlobalizer = new CodeGlobalizer();
        internal RpfRecordedStepCollection _recordedSteps = new RpfRecordedStepCollection();
        private GeneratorOptions _generatorOptions;
        internal string _codeFile;
        internal string _modulesInfoFile;
        private Thread _resourceKeyDatabaseThread;

        #endregion

        #region Constructor, lifetime

        /// <summary>
        /// A generator with the default options and the pseudo-localization table of PseudoLoc.xml beside RPF.exe; RpfActivator creates it.
        /// </summary>
        public NativeCodeGenerator()
        {
            GeneratorOptions = new GeneratorOptions();
            CodeGlobalizer.BuildPseudoLocTable(Path.Combine(ApplicationDirectory, PseudoLocFileName));
        }

        /// <summary>
        /// The recorder holds the generator from the RPF AppDomain: it lives as long as the process.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
                lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The generator's options (a GeneratorOptions); the globalizer reads the same.
        /// </summary>
        internal Object GeneratorOptions
        {
            get { return _generatorOptions; }
            set
            {
                _generatorOptions = (GeneratorOptions)value;
                CodeGlobalizer._codeGeneratorOptions = _generatorOptions;
            }
        }

        /// <summary>
        /// The QueryId parameters whose texts are globalized.
        /// </summary>
        internal List<string> ParametersToGlobalize { get; set; }

        /// <summary>
        /// Only the QueryIds of the steps are generated.
        /// </summary>
        internal static bool QueryIdsOnly { get; set; }

        /// <summary>
        /// RPF.exe's directory, where its files are.
        /// </summary>
        private static string ApplicationDirectory
        {
            get { return Path.GetDirectoryName(typeof(NativeCodeGenerator).Assembly.Location); }
        }

        #endregion

        #region Code generation

        /// <summary>
        /// Shows the generator's dialog over the steps and returns the code it generated (null when cancelled).
        /// </summary>
        public string GenerateCode(RpfRecordedStepCollection recordedSteps)
        {
            _recordedSteps = recordedSteps;
            StartLoadingResourceKeyDatabase();
            using (UICodeGlobalizerForm form = new UICodeGlobalizerForm(this, recordedSteps, false))
            {
                form.StartSetResourceKeysDatabaseInfoThread();
                form.ShowDialog();
                return form._generatedCode;
            }
        }

        /// <summary>
        /// The playback code of the steps in the options' format, also placed on the clipboard.
        /// </summary>
        internal string GenerateCodeInternal()
        {
            GeneratorOptions options = _generatorOptions;
            PlaybackLanguage language = PlaybackLanguage.Of(options.CodeFormat);
            _codeGlobalizer._codeFormat = options.CodeFormat;

            bool inRegion = options.GenerateQidsInSeparateRegion || QueryIdsOnly;
            string declaration = options.GenerateDefineQIdForNative && null != language.Define ? language.Define : language.Declaration;
            string indent = options.GeneratePrologEpilog ? language.Indent : "";
            Dictionary<string, string> queryIdNames = new Dictionary<string, string>(StringComparer.Ordinal);
            StringBuilder declarations = new StringBuilder();
            StringBuilder calls = new StringBuilder();

            List<RecordedStep> steps = PlaybackSteps();
            for (int i = 0; i < steps.Count; i++)
            {
                RecordedStep step = steps[i];
                IRpfElementInfo element = ElementOf(step);
                string queryId = language.Literal(QueryIdOf(element));
                if (inRegion)
                {
                    string name;
                    if (!queryIdNames.TryGetValue(queryId, out name))
                    {
                        name = QueryIdName(language, element.Name, queryIdNames.Values);
                        queryIdNames.Add(queryId, name);
                        AppendLine(declarations, "", string.Format(declaration, name, queryId));
                    }
                    queryId = name;
                }

                if (options.PreserveDelays && 0 < i)
                {
                    int delay = (int)(StepTime(step) - StepTime(steps[i - 1])).TotalMilliseconds;
                    if (0 < delay)
                    {
                        AppendLine(calls, indent, string.Format(language.Sleep, delay));
                    }
                }
                if (GenerateTagForQidOptions.InComment == options.PlacementOfTagForQId)
                {
                    AppendLine(calls, indent, string.Format(language.Comment, Tag(step, element)));
                }

                string action = PlaybackAction(step);
                List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
                string keys = options.GenerateSendKeys ? SendKeysText(step) : null;
                if (null != keys)
                {
                    action = SendKeysAction;
                    while (i + 1 < steps.Count && null != SendKeysText(steps[i + 1]))
                    {
                        keys += SendKeysText(steps[++i]);
                    }
                    arguments.Add(new KeyValuePair<string, object>("Keys", keys));
                }
                else
                {
                    arguments.AddRange(ActionArguments(step));
                }

                AppendLine(calls, indent, Call(language, options.UseScreenElement, queryId, action, arguments));
            }

            StringBuilder region = new StringBuilder();
            if (0 < declarations.Length)
            {
                AppendLine(region, "", _codeGlobalizer.GenerateRegionCode(QueryIdsRegion, false));
                region.Append(declarations);
                AppendLine(region, "", _codeGlobalizer.GenerateRegionCode(QueryIdsRegion, true));
            }

            StringBuilder code = new StringBuilder();
            if (QueryIdsOnly)
            {
                code.Append(region);
            }
            else
            {
                bool frame = options.GeneratePrologEpilog;
                code.Append(frame ? language.Header : "").Append(region).Append(0 < region.Length ? NewLine : "");
                code.Append(frame ? language.Body : "").Append(calls).Append(frame ? language.Footer : "");
            }

            string generatedCode = code.ToString();
            if (options.GenerateGlobalizedCode)
            {
                string resourceKeys;
                generatedCode = Globalize(language, steps, generatedCode, out resourceKeys);
                generatedCode = generatedCode.Insert(options.GeneratePrologEpilog && !QueryIdsOnly ? language.Header.Length : 0, resourceKeys);
            }
            if (options.DumpModulesInfo)
            {
                WriteModulesInfo(Path.Combine(Environment.CurrentDirectory, ModulesInfoFileName));
            }
            if (0 < generatedCode.Length)
            {
                PlaceOnClipboard(generatedCode);
            }
            return generatedCode;
        }

        #endregion

        #region Globalization

        /// <summary>
        /// Shows the generator's dialog for globalizing the code of a file with its modules-info file and returns the
        /// globalized code (null when cancelled).
        /// </summary>
        public string GlobalizeCodeFromFile(string codeFile, string modulesInfoFile)
        {
            _codeFile = codeFile;
            _modulesInfoFile = modulesInfoFile;
            StartLoadingResourceKeyDatabase();
            using (UICodeGlobalizerForm form = new UICodeGlobalizerForm(this, null, true))
            {
                form.StartSetResourceKeysDatabaseInfoThread();
                form.ShowDialog();
                return form._generatedCode;
            }
        }

        /// <summary>
        /// The code of the file with its FromPartialQueryId literals globalized for the modules of its modules-info file,
        /// also placed on the clipboard. The file's extension gives its format, else the options do.
        /// </summary>
        internal string GlobalizeCodeFromFileInternal()
        {
            List<string> loadedModules;
            string targetProcessName;
            string mainModulePath;
            CodeGlobalizer.ReadModulesInfoFromFile(_modulesInfoFile, out loadedModules, out targetProcessName, out mainModulePath);

            CodeFormat codeFormat;
            if (!CodeFileFormats.TryGetValue(Path.GetExtension(_codeFile), out codeFormat))
            {
                codeFormat = _generatorOptions.CodeFormat;
            }
            _codeGlobalizer._codeFormat = codeFormat;
            _codeGlobalizer.ClearGlobalizationTables();
            string globalizedCode = _codeGlobalizer.GlobalizeExistingCode(File.ReadAllText(_codeFile), new string[] { FromPartialQueryId },
                ParametersToGlobalize, loadedModules, targetProcessName, mainModulePath);
            if (!string.IsNullOrEmpty(globalizedCode))
            {
                PlaceOnClipboard(globalizedCode);
            }
            return globalizedCode;
        }

        /// <summary>
        /// The code with the steps' QueryIds globalized: the texts of ParametersToGlobalize searched where the options say,
        /// the QueryIds rebuilt on the resource keys found, whose declarations come apart in resourceKeys. XML takes the keys
        /// into its QueryIds in the globalizer's element identification form, {key}, and its declarations as text.
        /// </summary>
        private string Globalize(PlaybackLanguage language, List<RecordedStep> steps, string code, out string resourceKeys)
        {
            GeneratorOptions options = _generatorOptions;
            bool xml = CodeFormat.XmlMsaaPlayback == options.CodeFormat;
            _codeGlobalizer._codeFormat = xml ? CodeFormat.ElementIdentificationFormat : options.CodeFormat;
            _codeGlobalizer.ClearGlobalizationTables();
            for (int i = 0; i < steps.Count; i++)
            {
                string queryId = "\"" + language.Escaped(QueryIdOf(ElementOf(steps[i]))) + "\"";
                _codeGlobalizer.UpdateResourceStringInfoTable(steps[i], queryId, i, ParametersToGlobalize, steps[i].TargetProcessName, steps[i].LoadedFileNames);
            }

            string endOfResourceKeys;
            string globalizedCode = _codeGlobalizer.GlobalizeCode(code, options.SearchDirectory, options.SearchStrategy, options.ResourceType, out endOfResourceKeys);
            _codeGlobalizer._codeFormat = options.CodeFormat;

            int end = globalizedCode.IndexOf(endOfResourceKeys, StringComparison.Ordinal);
            resourceKeys = xml ? language.Escaped(globalizedCode.Substring(0, end)) : globalizedCode.Substring(0, end);
            return globalizedCode.Substring(end + endOfResourceKeys.Length);
        }

        /// <summary>
        /// Writes the target process, its main module's directory and the modules it had loaded, as the steps recorded them.
        /// </summary>
        private void WriteModulesInfo(string fileName)
        {
            List<string> loadedModules = new List<string>();
            string targetProcessName = null;
            string mainModulePath = null;
            foreach (RecordedStep step in _recordedSteps)
            {
                targetProcessName = targetProcessName ?? step.TargetProcessName;
                mainModulePath = mainModulePath ?? step.MainModulePath;
                foreach (string module in step.LoadedFileNames ?? new string[0])
                {
                    if (!loadedModules.Contains(module))
                    {
                        loadedModules.Add(module);
                    }
                }
            }
            CodeGlobalizer.WriteModulesInfoToFile(fileName, loadedModules, targetProcessName, mainModulePath);
        }

        #endregion

        #region Local resource key database

        /// <summary>
        /// Starts loading the local resource key database beside RPF.exe, once, on a background thread; the dialog shows it
        /// when it is loaded, and the globalizer waits for it before it searches it.
        /// </summary>
        private void StartLoadingResourceKeyDatabase()
        {
            if (null != _resourceKeyDatabaseThread)
            {
                return;
            }
            string directory = ApplicationDirectory;
            _codeGlobalizer._useResourceKeyDatabase = true;
            _resourceKeyDatabaseThread = new Thread(delegate() { LoadResourceKeyDatabase(Path.Combine(directory, ResourceKeyDatabaseFileName), directory); });
            _resourceKeyDatabaseThread.IsBackground = true;
            _resourceKeyDatabaseThread.Start();
        }

        /// <summary>
        /// Loads the database from its file; when the file is missing, or was made on another machine or for another
        /// directory, builds it from the directory, optimizes it (with its progress dialogs), stamps and saves it.
        /// </summary>
        internal void LoadResourceKeyDatabase(string databaseFile, string initialDirectory)
        {
            ResourceKeysDatabase database = ReadResourceKeyDatabase(databaseFile);
            if (null != database && Environment.MachineName == database.MachineName && initialDirectory == database.InitialDirectory)
            {
                CodeGlobalizer._resourceKeyDatabase = database;
            }
            else
            {
                database = CodeGlobalizer._resourceKeyDatabase;
                database.InitialDirectory = initialDirectory;
                _codeGlobalizer.BuildResourceKeyDatabase(_generatorOptions.ResourceType, null);
                _codeGlobalizer.OptimizeResourceKeyDatabase();
                database.Date = DateTime.Now;
                database.MachineName = Environment.MachineName;
                try
                {
                    using (FileStream stream = File.Create(databaseFile))
                    {
                        new BinaryFormatter().Serialize(stream, database);
                    }
                }
                catch (IOException)
                {
                    // the directory cannot be written: the database is built again next time
                }
                catch (UnauthorizedAccessException)
                {
                    // as above
                }
            }
            _codeGlobalizer._useResourceKeyDatabase = true;
            _codeGlobalizer._resourceKeyDatabaseLoaded.Set();
        }

        /// <summary>
        /// The database saved in the file; null when there is none or it cannot be read.
        /// </summary>
        private static ResourceKeysDatabase ReadResourceKeyDatabase(string databaseFile)
        {
            if (!File.Exists(databaseFile))
            {
                return null;
            }
            try
            {
                using (FileStream stream = File.OpenRead(databaseFile))
                {
                    return new BinaryFormatter().Deserialize(stream) as ResourceKeysDatabase;
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        #endregion

        #region Steps

        /// <summary>
        /// The steps that have a playback action, in their order.
        /// </summary>
        private List<RecordedStep> PlaybackSteps()
        {
            List<RecordedStep> steps = new List<RecordedStep>();
            foreach (RecordedStep step in _recordedSteps)
            {
                if (null != PlaybackAction(step))
                {
                    steps.Add(step);
                }
            }
            return steps;
        }

        /// <summary>
        /// The playback method of a step's action; null for the actions that are not played back (button ups, moves, WinEvents).
        /// </summary>
        private static string PlaybackAction(RecordedStep step)
        {
            ActionString.LoadActionStrings();
            if (step.ActionName == ActionString.LeftButtonDown) return "Click";
            if (step.ActionName == ActionString.LeftButtonDoubleClick) return "DoubleClick";
            if (step.ActionName == ActionString.RightButtonDown) return "RightClick";
            if (step.ActionName == ActionString.StartDragging) return "StartDragging";
            if (step.ActionName == ActionString.StopDragging) return "StopDragging";
            if (step.ActionName == ActionString.MouseWheel) return "MouseWheel";
            if (step.ActionName == ActionString.KeyDown) return "TypeString";
            return null;
        }

        /// <summary>
        /// The named arguments of a step's action: the key, the wheel delta or the point in the element, then the modifiers.
        /// </summary>
        private static List<KeyValuePair<string, object>> ActionArguments(RecordedStep step)
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            if (step.ActionName == ActionString.KeyDown)
            {
                arguments.Add(new KeyValuePair<string, object>("Keys", step.AdditionalInfo()[0]));
            }
            else if (step.ActionName == ActionString.MouseWheel)
            {
                arguments.Add(new KeyValuePair<string, object>("Delta", int.Parse(step.AdditionalInfo()[0], CultureInfo.InvariantCulture)));
            }
            else
            {
                arguments.Add(new KeyValuePair<string, object>("X", step.Coordinates.X));
                arguments.Add(new KeyValuePair<string, object>("Y", step.Coordinates.Y));
            }
            if (!string.IsNullOrEmpty(step.KeyModifiers))
            {
                arguments.Add(new KeyValuePair<string, object>("Modifiers", step.KeyModifiers));
            }
            return arguments;
        }

        /// <summary>
        /// A key step's key in SendKeys form with its modifiers' prefixes; null for other steps and for modifiers SendKeys cannot write.
        /// </summary>
        private static string SendKeysText(RecordedStep step)
        {
            if (step.ActionName != ActionString.KeyDown)
            {
                return null;
            }
            string prefixes = "";
            foreach (string modifier in (step.KeyModifiers ?? "").Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string prefix;
                if (!SendKeysModifiers.TryGetValue(modifier, out prefix))
                {
                    return null;
                }
                prefixes += prefix;
            }
            return prefixes + step.AdditionalInfo()[0];
        }

        /// <summary>
        /// When a step was recorded: RecordedStep.Time is the invariant time followed by " (second : millisecond)".
        /// </summary>
        private static DateTime StepTime(RecordedStep step)
        {
            string time = step.Time;
            int milliseconds = int.Parse(time.Substring(time.LastIndexOf(':') + 1).TrimEnd(')'), CultureInfo.InvariantCulture);
            return DateTime.Parse(time.Substring(0, time.IndexOf(" (", StringComparison.Ordinal)), CultureInfo.InvariantCulture).AddMilliseconds(milliseconds);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The element of a step: its first MSAA element.
        /// </summary>
        private static IRpfElementInfo ElementOf(RecordedStep step)
        {
            return 0 < step.MsaaElements.Count ? (IRpfElementInfo)step.MsaaElements[0] : new VoidElementInfo();
        }

        private static string QueryIdOf(IRpfElementInfo element)
        {
            return (element.QueryId ?? "").Replace("\0", "");
        }

        /// <summary>
        /// The statement that finds the element by its QueryId (a literal or a name) and calls the action with the arguments.
        /// </summary>
        private static string Call(PlaybackLanguage language, bool useScreenElement, string queryId, string action, List<KeyValuePair<string, object>> arguments)
        {
            List<string> argumentTexts = arguments.ConvertAll(argument => string.Format(language.Argument, argument.Key,
                argument.Value is string ? language.Literal((string)argument.Value) : Convert.ToString(argument.Value, CultureInfo.InvariantCulture)));
            string find = string.Format(useScreenElement ? language.FindScreenElement : language.Find, queryId);
            return string.Format(useScreenElement ? language.CallScreenElement : language.Call, find, action, string.Join(language.ArgumentSeparator, argumentTexts));
        }

        /// <summary>
        /// The tag of a step: its action and element, on one line and without the double dashes an XML comment cannot hold.
        /// </summary>
        private static string Tag(RecordedStep step, IRpfElementInfo element)
        {
            string tag = string.Format("{0} on \"{1}\" ({2})", step.ActionName, element.Name, element.Type);
            return Regex.Replace(Regex.Replace(tag, @"\s+", " "), "-+", "-");
        }

        /// <summary>
        /// The name of a QueryId in the region: "qid" and the ASCII letters and digits of the element's name, numbered when taken.
        /// </summary>
        private static string QueryIdName(PlaybackLanguage language, string elementName, ICollection<string> takenNames)
        {
            string word = Regex.Replace(elementName ?? "", "[^A-Za-z0-9]", "");
            word = word.Substring(0, Math.Min(word.Length, 25));
            string name = string.Format(language.QueryIdName, word);
            for (int number = 2; takenNames.Contains(name); number++)
            {
                name = string.Format(language.QueryIdName, word + number.ToString(CultureInfo.InvariantCulture));
            }
            return name;
        }

        private static void AppendLine(StringBuilder code, string indent, string line)
        {
            if (0 < line.Length)
            {
                code.Append(indent).Append(line).Append(NewLine);
            }
        }

        /// <summary>
        /// Sets the clipboard's text from an STA thread, as the clipboard requires.
        /// </summary>
        private static void PlaceOnClipboard(string text)
        {
            Thread clipboardThread = new Thread(delegate() { Clipboard.SetText(text); });
            clipboardThread.SetApartmentState(ApartmentState.STA);
            clipboardThread.Start();
            clipboardThread.Join();
        }

        #endregion
    }
}
