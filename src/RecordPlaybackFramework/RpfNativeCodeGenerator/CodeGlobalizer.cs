/*
 * Rewrites recorded query ids and generated playback code so that literal UI text, often
 * pseudo-localized as "[hash][text]" tokens, is referred to through resource key variables.
 * UpdateResourceStringInfoTable pulls named parameter values out of each query id into the static
 * _globalizationTable and swaps each value for its entry's GUID placeholder. FindResourceKeys then
 * drives a reflection-loaded resource fetcher whose callback, FetchResourcesCallback, matches
 * every key it finds against those entries. GenerateResKeyCode names and emits the key
 * declarations for the chosen _codeFormat, CreateGlobalizedQueryIds turns the placeholders into
 * format slots plus key arrays, and FinalizeGlobalization splices both into the code. Most tables
 * and _codeGeneratorOptions are static, so all instances share them, the options must be set
 * first, and each constructor call resets the tables.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Collections.Generic;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using MS.RecordPlaybackFramework.Extensions;


namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// UI references are marked NonSerialized, so a copy made by serialization carries no text box,
    /// status strip, progress form or wait events; the static tables are not part of any instance
    /// and are never serialized with it.
    /// </summary>
    [Serializable]
    internal class CodeGlobalizer : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Two-way map between a resource type name and a one-letter code.
        /// OptimizeResourceKeyDatabase replaces the type field of each stored key with the code,
        /// for example "ManagedString" becomes "g", and ReconstructResKeyFromLocalDatabase maps the
        /// code back; a code with no row comes back as "Unknown". Names and codes must stay unique
        /// and unchanged, or keys already stored in a database decode to the wrong type.
        /// </summary>
        private static string[][] _resourceTypesTable = {
                                                    new string[] { "Win32String", "s" },
                                                    new string[] { "Win32DialogString", "d" },
                                                    new string[] { "Win32DialogItemString", "i" },
                                                    new string[] { "NativeMenuString", "m" },
                                                    new string[] { "MessageString", "e" },
                                                    new string[] { "ManagedString", "g" },
                                                    new string[] { "CTMenuString", "c" },
                                                    new string[] { "HTMLString", "h" },
                                                    new string[] { "SdmDialogString", "f" },
                                                    new string[] { "SdmDialogItemString", "j" },
						    new string[] { "OfficeString", "t" },
                                                    new string[] { "INFString", "n" },
                                                    new string[] { "MsiString", "q" },
                                                    new string[] { "ManagedCTMenuString", "u"},
                                                    new string[] { "VersionString", "v"},
                                                    new string[] { "BamlString", "b"}
                                            };

        /// <summary>
        /// Upper bound on the "{n}" placeholders FetchResourcesCallback rewrites in ManagedString
        /// keys: indexes 0 to 4 are tried and the loop stops at the first index that does not
        /// occur.
        /// </summary>
        private const int MAX_PERCNET_NUMBER = 5;
        /// <summary>
        /// Set once by Dispose(bool); only the flag and the finalizer suppression depend on it.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Fixed hash wrapped around runtime strings when PlocStyle is not Classic, giving
        /// "[FFFFF][text]". It has HASH_LENGTH characters so Phrase accepts it as a token, and
        /// CreateGlobalizedQueryIds strips the "[FFFFF][" prefix again when a string stays
        /// unglobalized.
        /// </summary>
        private static string NON_PLOC_HASH = "FFFFF";
        /// <summary>
        /// Exact length a hash must have for IsHashValid, and the distance
        /// UpdateNonGlobalizedStringForNonConventionalPLoc expects between a '[' and its ']'
        /// (HASH_LENGTH + 1 characters later).
        /// </summary>
        private const int HASH_LENGTH = 5; 
        /// <summary>
        /// Longest identifier part RemoveSyntaxInvalidCharactersAndSpaces keeps before it drops
        /// trailing words or cuts the text.
        /// </summary>
        private const int _maxLengthResKeyVar = 25;
        /// <summary>
        /// Name used when nothing usable is left of a string; GenerateResKeyCode numbers every
        /// repeated variable containing it so the declarations stay distinct.
        /// </summary>
        private static string _unknownWord = "Unknown";

        /// <summary>
        /// Rank bonuses applied by SortResourceKeys when choosing the preferred key of a word: +10
        /// when the resource file name starts with the target process name, +20 when the file path
        /// was marked with "$" as a loaded module, and +20 or -20 when the resource type fits or
        /// contradicts the screen element type.
        /// </summary>
        const int _weightInTargetMainModule = 10;
        const int _weightInLoadedModule = 20;
        const int _weightInRemoteDirectory = 1;
        const int _weightMatchingType = 20;
        /// <summary>
        /// Separators Phrase.Contains splits both strings on, one separator at a time, when looking
        /// for a shared word.
        /// </summary>
        private static char[] _splitters = { ' ', '\\', '/', '-' };

        /// <summary>
        /// A file name fragment with an extra rank weight for SortResourceKeys; the first entry
        /// whose fragment occurs in a key's file path adds its weight. The constructor registers
        /// one such file with weight 35.
        /// </summary>
        internal class SpecialResourceFile
        {
            internal string _fileName = null;
            internal int _weight = 0;

            internal SpecialResourceFile(string fileName, int weight)
            {
                this._fileName = fileName;
                this._weight = weight;
            }
        }


        /// <summary>
        /// Static, so every instance works on the same list. One entry per distinct runtime string,
        /// shared by all query ids that contain it; the constructor replaces it and
        /// ClearGlobalizationTables empties it.
        /// </summary>
        internal static List<ResourceStringInfo> _globalizationTable;
        /// <summary>
        /// Used twice in GenerateResKeyCode: first to gather every key so variable names can be
        /// formed and numbered, then cleared and refilled by SmartResourceKeyGenerator to skip keys
        /// already emitted. CreateGlobalizedQueryIds later reads the refilled list to see a
        /// variable's class.
        /// </summary>
        private List<ResourceKeyInfo> _allResourceKeysInTheCode = new List<ResourceKeyInfo>();
        /// <summary>
        /// Rank bonuses by file name; filled only by the constructor.
        /// </summary>
        private static List<SpecialResourceFile> _specialResourceFiles = null;

        /// <summary>
        /// Raw key strings kept in sorted order: every insert goes to the complement of the
        /// BinarySearch result, so later BinarySearch calls stay valid. Filled during a database
        /// build or, outside it, by AddResourceKeyToResourceStringInfo for keys whose text was seen
        /// in a phrase; GlobalizeComplexStrings consumes it.
        /// </summary>
        private static ArrayList _resourceKeysList;
        /// <summary>
        /// Switches FetchResourcesCallback between collecting keys into _resourceKeysList (database
        /// build) and matching them against _globalizationTable. Static, so it affects every
        /// instance.
        /// </summary>
        static private bool _isBuildingDatabase = false;
        /// <summary>
        /// Three parallel lists indexed by query id position: the quoted original, the same text
        /// with values replaced by GUID placeholders, and the final rewritten form.
        /// FinalizeGlobalization pairs entry i of the first with entry i of the last, so all three
        /// must grow together.
        /// </summary>
        private List<string> _originalQueryIds = new List<string>();
        private List<string> _intermediateQueryIds = new List<string>();
        private List<string> _globalizedQueryIds = new List<string>();

        /// <summary>
        /// Lower-cased, sorted, duplicate-free resource file names; IsLoadedModule and
        /// FindResourceKeys rely on BinarySearch, which needs that order.
        /// </summary>
        private static ArrayList _allModules;

        /// <summary>
        /// Reflection handles into the resource fetcher, filled by LoadResourceManagerBasic; they
        /// stay null when loading fails.
        /// </summary>
        private object _findResManObject = null;
        private Type _findResManType = null;
        private Type _extractorResManType = null;
        private MethodInfo _methodFetchResources = null;

        /// <summary>
        /// Optional UI targets: the text box is passed through to the fetcher, the status strip
        /// receives progress text, and the form is the progress dialog of
        /// OptimizeResourceKeyDatabase.
        /// </summary>
        [NonSerialized]
        private TextBox _searchDirectoryTextBox = null;
        [NonSerialized]
        private StatusStrip _globalizationStatusStrip = null;
        [NonSerialized]
        private BuildDatabaseForm _buildDatabaseForm = null;

        /// <summary>
        /// Prefixes GenerateResKeyCode puts before the cleaned text of a variable name: simple
        /// keys, language-neutral strings and composite keys respectively.
        /// </summary>
        private static string _resourceKeyPrefix;
        private static string _langNeutralKeyPrefix;
        private static string _complexKeyPrefix;
        /// <summary>
        /// Target language of the generated code; every emitter branches on it, and formats with no
        /// branch produce empty fragments.
        /// </summary>
        internal CodeFormat _codeFormat = CodeFormat.None;
        /// <summary>
        /// Static options read by almost every method, including the nested Phrase and ResourceWord
        /// types; they must be assigned before a Phrase is built or any search runs.
        /// </summary>
        internal static GeneratorOptions _codeGeneratorOptions;

        /// <summary>
        /// Local key database searched when _useResourceKeyDatabase is on and rebuilt by
        /// BuildResourceKeyDatabase and OptimizeResourceKeyDatabase.
        /// </summary>
        internal static ResourceKeysDatabase _resourceKeyDatabase;
        /// <summary>
        /// FindResourceKeys waits on this without a timeout whenever the database search is
        /// requested, so it must be signaled once the database is in memory.
        /// </summary>
        [NonSerialized] // not marsheled over. will create new one from xml
        internal ManualResetEvent _resourceKeyDatabaseLoaded = new ManualResetEvent(false);
        /// <summary>
        /// Handshake with the progress threads: OptimizeResourceKeyDatabase resets it, starts the
        /// thread and waits until the form's Shown handler sets it, so Invoke is never called
        /// before the form exists and is showing.
        /// </summary>
        [NonSerialized] // not marsheled. will get recreated
        private ManualResetEvent _showProgressBarThreadStarted = new ManualResetEvent(false);

        /// <summary>
        /// When false the database step of FindResourceKeys is skipped even if the search strategy
        /// asks for it.
        /// </summary>
        internal bool _useResourceKeyDatabase = false;
        /// <summary>
        /// Set by LoadResourceManagerBasic only after every reflection step succeeded, so repeated
        /// calls do the work once.
        /// </summary>
        internal bool _resourceManagerBasicLoaded = false;

        /// <summary>
        /// Per-module search record in FindResourceKeys: the module name and a comma-joined list of
        /// the strings expected in it.
        /// </summary>
        private class ProcessNameStringInfo
        {
            internal string _moduleName = null;
            internal string _searchString = null;
            internal ProcessNameStringInfo(string moduleName, string searchString)
            {
                this._moduleName = moduleName;
                this._searchString = searchString;
            }
        }




        /// <summary>
        /// Closes both wait events and the progress form on every call; _disposed guards only the
        /// flag and the finalizer suppression. Called with disposing false from the finalizer, the
        /// same handles are closed there too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
         if(_showProgressBarThreadStarted != null)
         {
             _showProgressBarThreadStarted.Close();
         }
         if(_resourceKeyDatabaseLoaded != null)
         {
             _resourceKeyDatabaseLoaded.Close(); 
         }  
         if(_buildDatabaseForm != null && false == _buildDatabaseForm.IsDisposed)
         {
            _buildDatabaseForm.Dispose();
         }
         if(!(this._disposed))
         {
             this._disposed = true;
        
             if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }
        }

        /// <summary>
        /// Public entry point; the finalizer is suppressed the first time only.
        /// </summary>
        public void Dispose()
         {
             Dispose(true);
         } 

        ~CodeGlobalizer() 
        {   
             Dispose(false);    
        } 

        /// <summary>
        /// One resource key attached to a word. _actualKey is the full key string; _resKeyVariable
        /// first holds readable text and is turned into a variable name by GenerateResKeyCode;
        /// _resKeyVariableForComposite is set only on a base word's first key and collects the
        /// names of the children for a composite declaration.
        /// </summary>
        internal class ResourceKeyInfo
        {
            internal ResKeyClass _resKeyClass = ResKeyClass.Simple;
            internal string _actualKey = null;
            internal string _resKeyVariable = null;
            internal string _resKeyVariableForComposite = null;
            internal ResourceKeyInfo(string actualKey, string resKeyVariable)
            {
                this._actualKey = actualKey;
                this._resKeyClass = ResKeyClass.Simple;
                this._resKeyVariable = resKeyVariable;
            }

            /// <summary>
            /// Field-by-field copy; SortResourceKeys uses it to swap two keys without losing
            /// either.
            /// </summary>
            internal ResourceKeyInfo(ResourceKeyInfo resKeyInfo)
            {
                this._actualKey = resKeyInfo._actualKey;
                this._resKeyClass = resKeyInfo._resKeyClass;
                this._resKeyVariable = resKeyInfo._resKeyVariable;
                this._resKeyVariableForComposite = resKeyInfo._resKeyVariableForComposite;
            }
        }

        /// <summary>
        /// One runtime string with its parse alternatives. _Phrases[0] is the parse of the recorded
        /// text; GlobalizeComplexStrings and AddResourceKeyToResourceStringInfo may add or replace
        /// phrases. _queryIdIndexes lists every query id that contains the string, and
        /// _nonGlobalizedStringId is the GUID that stands in for it inside intermediate query ids.
        /// </summary>
        internal class ResourceStringInfo
        {
            internal List<int> _queryIdIndexes = null;
            internal List<Phrase> _Phrases = null;
            internal string _nonGlobalizedStringId = null;
            internal string _screenIdType = null;
            internal string _screenIdClassName = null;
            internal string _screenIdParameterName = null;
            internal string _targetProcessName = null;
            internal string _targetProcessMainModulePath = null;
            internal string[] _resourceFileNames = null;

            /// <summary>
            /// Starts with one query id and one copied phrase. The resource file name array is
            /// copied so later changes by the caller do not reach the entry. A fresh GUID is
            /// created here and becomes the placeholder written into the intermediate query id.
            /// </summary>
            internal ResourceStringInfo(int queryIdIndex, Phrase nonGlobalizedString,
                                        string screenIdType, string screenIdClassName, string screenIdParameterName,
                                        string targetProcessName, string targetProcessMainModulePath, string[] resourceFileNames)
            {
                this._queryIdIndexes = new List<int>();
                this._Phrases = new List<Phrase>();
                
                this._queryIdIndexes.Add(queryIdIndex);
                this._Phrases.Clear();
                this._Phrases.Add(new Phrase(nonGlobalizedString));
                this._screenIdType = screenIdType;
                this._screenIdClassName = screenIdClassName;
                this._screenIdParameterName = screenIdParameterName;
                this._targetProcessName = targetProcessName;
                this._targetProcessMainModulePath = targetProcessMainModulePath;
                if (null != resourceFileNames)
                {
                    this._resourceFileNames = new string[resourceFileNames.Length];
                    resourceFileNames.CopyTo(this._resourceFileNames, 0);
                }
                this._nonGlobalizedStringId = Guid.NewGuid().ToString();
            }

            /// <summary>
            /// Keeps the same GUID so a copy still matches its placeholder. The lists are new, but
            /// the Phrase objects inside them are the same objects as in the source.
            /// </summary>
            internal ResourceStringInfo(ResourceStringInfo resourceStringInfo)
            {
                this._nonGlobalizedStringId = resourceStringInfo._nonGlobalizedStringId;
                this._screenIdType = resourceStringInfo._screenIdType;
                this._screenIdClassName = resourceStringInfo._screenIdClassName;
                this._screenIdParameterName = resourceStringInfo._screenIdParameterName;
                this._targetProcessName = resourceStringInfo._targetProcessName;
                this._targetProcessMainModulePath = resourceStringInfo._targetProcessMainModulePath;
                if (null != resourceStringInfo._Phrases)
                {
                    this._Phrases = new List<Phrase>(resourceStringInfo._Phrases);
                }
                if (null != resourceStringInfo._queryIdIndexes)
                {
                    this._queryIdIndexes = new List<int>(resourceStringInfo._queryIdIndexes);
                }
                if (null != resourceStringInfo._resourceFileNames)
                { 
                    this._resourceFileNames = (string[])resourceStringInfo._resourceFileNames.Clone();
                }
            }

            /// <summary>
            /// A word counts as globalized when its first key is not language-neutral. With
            /// includeComplexStrings, a Complex word without a hash also counts, because it is a
            /// composed base whose parts carry the keys.
            /// </summary>
            private static bool IsResourseWordGlobalized(ResourceWord resourceWord, bool includeComplexStrings)
            {
                bool isGlobalized = ((null != resourceWord._resourceWordKeys) && 
                                     (0 < resourceWord._resourceWordKeys.Count) &&
                                     (resourceWord._resourceWordKeys[0]._resKeyClass != ResKeyClass.LanguageNeutral));
                if (includeComplexStrings)
                {
                    isGlobalized |= ((null == resourceWord._hash) &&
                                     (resourceWord._resKeyClass == ResKeyClass.Complex)); //this is not hash.
                }
                return isGlobalized;
            }

            /// <summary>
            /// Lists positions in one phrase that still lack a real key: 0 for the base word, i for
            /// child i - 1. Null words (non-word children) are skipped. With includeComplexStrings,
            /// the base is reported only if text other than "%s" placeholders remains, so a base of
            /// "%s" alone is not listed while "%s %s" still is, because the space survives.
            /// </summary>
            internal List<int> GetNonGlobalizedIndexes(int phraseIndex, bool includeComplexStrings)
            {

                List<int> nonGlobalizedIndexes = new List<int>(); ;
                ResourceWord resourceWord = null;
                for (int index = 0; index < ResourceWordCount(phraseIndex); index++)
                {
                    resourceWord = GetResourceWordAt(index, phraseIndex);
                    if (null == resourceWord)
                    {
                       continue;
                    }

                    if (!IsResourseWordGlobalized(resourceWord, includeComplexStrings))
                    {
                        if (0 == index)
                        {
                            if (includeComplexStrings)
                            {
                                string baseString = this._Phrases[phraseIndex]._baseResourseWord._internalString.Replace("%s", "");
                                if (0 < baseString.Length)
                                {
                                    nonGlobalizedIndexes.Add(0);
                                }
                            }
                            else
                            {
                                nonGlobalizedIndexes.Add(0);
                            }
                        }
                        else
                        {
                            nonGlobalizedIndexes.Add(index);
                        }
                    }
                }

                return nonGlobalizedIndexes;
            }


            /// <summary>
            /// Share of words in the phrase that have a key: 1 - k/n. Example: 4 words with 1
            /// unglobalized give 0.75. No keys gives exactly 0.0 and all keys exactly 1.0, which
            /// GlobalizeComplexStrings compares against directly.
            /// </summary>
            internal double GetGlobalizationFactor(int phraseIndex)
            {
                int totalNumberOfResourceWords = this.ResourceWordCount(phraseIndex);
                List<int> nonGlobalizedIndexes = GetNonGlobalizedIndexes(phraseIndex, false);
                double globalizationFactor = 1.0 - (double)nonGlobalizedIndexes.Count / (double)totalNumberOfResourceWords;
                return globalizationFactor;
            }

            internal int ResourceWordCount()
            {
                return ResourceWordCount(0);
            }

            /// <summary>
            /// Returns -1 for a phrase index past the end, which makes callers' loops over the
            /// count run zero times.
            /// </summary>
            internal int ResourceWordCount(int phraseIndex)
            {
                if (phraseIndex < this._Phrases.Count)
                {
                    return this._Phrases[phraseIndex].ResourceWordCount;
                }
                else
                {
                    return -1;
                }
            }

            internal ResourceWord GetResourceWordAt(int index)
            {
                return GetResourceWordAt(index, 0);
            }

            /// <summary>
            /// Out-of-range phrase indexes give null rather than throwing.
            /// </summary>
            internal ResourceWord GetResourceWordAt(int index, int phraseIndex)
            {
                if (phraseIndex < this._Phrases.Count)
                {
                    return this._Phrases[phraseIndex].GetResourceWordAt(index);
                }
                else
                {
                    return null;
                }
            }

            internal void SetResourceWordAt(int index, ResourceWord resourceWord)
            {
                SetResourceWordAt(index, 0, resourceWord);
            }

            /// <summary>
            /// Out-of-range phrase indexes are ignored silently.
            /// </summary>
            internal void SetResourceWordAt(int index, int phraseIndex, ResourceWord resourceWord)
            {
                if (phraseIndex < this._Phrases.Count)
                {
                    this._Phrases[phraseIndex].SetResourceWordAt(index, resourceWord);
                }
            }
        }

        /// <summary>
        /// One mapping row of the pseudo-localization table: _from is the plain text, _to the
        /// characters pseudo-localization substitutes for it.
        /// </summary>
        internal class FromToPseudoLocEntry
        {
            internal string _from = null;
            internal string _to = null;

            internal FromToPseudoLocEntry(string from, string to)
            {
                this._from = from;
                this._to = to;
            }
        }

        /// <summary>
        /// Static table filled by BuildPseudoLocTable and searched by FindPseudoLocChar.
        /// </summary>
        internal static List<FromToPseudoLocEntry> _pseudoLocTable;

        /// <summary>
        /// Snapshot taken at the start of each FindResourceKeys; ComposeResourceKeyInfo reads it to
        /// replace path prefixes with variable names.
        /// </summary>
        private static IDictionary _environmentVariables = null;

        /// <summary>
        /// Runs on the control's own thread; it assumes the strip has at least one item and forces
        /// a repaint so the text shows during long searches.
        /// </summary>
        private static void SetStatusBarTextFunction(StatusStrip control, string text)
        {
            control.Items[0].Text = text;
            control.Update();
        }

        /// <summary>
        /// Marshals the update to the control's thread through Invoke, so searches on other threads
        /// can report progress. A null control means no status display, and a control that is
        /// closing simply drops the text.
        /// </summary>
        private static void SetStatusBarText(Control control, string text)
        {
            if (null == control)
            {
                return;
            }
            object[] parameters = new object[2] { control, text };
            try
            {
                control.Invoke(new SetStatusBarTextDelegate(SetStatusBarTextFunction), parameters);
            }
            catch (InvalidOperationException)
            {
                // Control is closing or closed. SetStatusBar is not relevant anymore.
            }
        }

        /// <summary>
        /// Resets every static table and prefix, so creating a second instance wipes the state of
        /// any earlier one. The special file list always starts with a single entry of weight 35.
        /// </summary>
        internal CodeGlobalizer()
        {
            _globalizationTable = new List<ResourceStringInfo>();
            _resourceKeysList = new ArrayList();
            _allModules = new ArrayList();
            _resourceKeyDatabase = new ResourceKeysDatabase();
            _pseudoLocTable = new List<FromToPseudoLocEntry>();
            _resourceKeyPrefix = "resKey";
            _langNeutralKeyPrefix = "langNeutral";
            _complexKeyPrefix = "cmplxKey";
            _specialResourceFiles = new List<SpecialResourceFile>();
            _specialResourceFiles.Add(new SpecialResourceFile("oleaccrc.dll", 35));
        }

        /// <summary>
        /// Collects error text when message boxes are off. While it is null nothing is collected;
        /// ClearGlobalizationTables sets it to "" to start collecting.
        /// </summary>
        [NonSerialized]
        private static string _lastErrorMessages = null;

        /// <summary>
        /// Shows a message box when ShowErrorMessages is on; otherwise appends the message and a
        /// line break to _lastErrorMessages, but only once that buffer exists.
        /// </summary>
        private static void ProcessErrorMessages(string errorMessage, MessageBoxButtons button, MessageBoxIcon icon,
                                                 MessageBoxDefaultButton defaultButton, MessageBoxOptions option)
        {
            if (_codeGeneratorOptions.ShowErrorMessages)
            {
                MessageBox.Show(errorMessage, "Code Globalizer", button, icon, defaultButton, option);
            }
            else if (null != _lastErrorMessages)
            {
                _lastErrorMessages = _lastErrorMessages + errorMessage + "\r\n";
            }
        }

        /// <summary>
        /// Positions of one pseudo-loc token: the '[' before the hash, the "][" between hash and
        /// text, and the closing ']'. For "[ABCDE][Open]" they are 0, 6 and 12.
        /// </summary>
        private class PLStringIndexes
        {
            internal int _beginIndex = 0;
            internal int _midIndex = 0;
            internal int _endIndex = 0;

            internal PLStringIndexes(int beginIndex, int midIndex, int endIndex)
            {
                this._beginIndex = beginIndex;
                this._midIndex = midIndex;
                this._endIndex = endIndex;
            }
        }

        /// <summary>
        /// A piece of text from a phrase with its class, its hash (null when the text came from no
        /// token) and the keys found for it.
        /// </summary>
        internal class ResourceWord
        {
            internal string _internalString = null;
            internal ResKeyClass _resKeyClass = ResKeyClass.Simple;
            internal string _hash = null;
            internal List<ResourceKeyInfo> _resourceWordKeys = null;
            
            internal ResourceWord(string originalString, ResKeyClass resKeyClass, string hash)
            {
                this._internalString = originalString;
                this._resKeyClass = resKeyClass;
                this._hash = hash;
            }

            /// <summary>
            /// The key list is a new list, but the ResourceKeyInfo objects in it are shared with
            /// the source, so renaming a variable through either word shows in both.
            /// </summary>
            internal ResourceWord(ResourceWord resourceWord)
            {
                this._internalString = resourceWord._internalString;
                this._resKeyClass = resourceWord._resKeyClass;
                this._hash = resourceWord._hash;
                if (null != resourceWord._resourceWordKeys)
                {
                    this._resourceWordKeys = new List<ResourceKeyInfo>(resourceWord._resourceWordKeys);
                }
            }

            /// <summary>
            /// Format placeholders that may stand for any text; GetCommonPartOfTwoStrings skips
            /// them and AddResourceKeyToResourceStringInfo rejects keys made only of them.
            /// </summary>
            private static string[] _jokers = new string[] {"%s", "%d", "%1", "%2", "%3", "%4", "%5"};

            /// <summary>
            /// Removes every placeholder; a result of length 0 means the text had nothing but
            /// placeholders.
            /// </summary>
            internal static string RemoveJokersFromString(string sourceString)
            {
                string resultString = sourceString;
                foreach (string str in _jokers)
                {
                    resultString = resultString.Replace(str, "");
                }
                return resultString;
            }

            /// <summary>
            /// Compares ignoring case, so "%S" and "%D" count as placeholders too.
            /// </summary>
            private static bool IsStringJoker(string sourceString)
            {
                foreach (string str in _jokers)
                {
                    if (sourceString.ToUpper(CultureInfo.InvariantCulture) == str.ToUpper(CultureInfo.InvariantCulture))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Walks both strings in step, copying equal characters to commonPart. When the left
            /// string has a placeholder, it skips a matching placeholder on the right, or else
            /// consumes right-side text up to the next left word and returns that text as a change.
            /// Example, splitter ' ': left "Open %s file", right "Open report file" gives changes
            /// ["report"], commonPart "Open  file" and both remainders empty. Any other mismatch
            /// stops the walk and leaves the rest of each string as its remainder.
            /// </summary>
            private static List<string> GetCommonPartOfTwoStrings(string leftString, string rightString, char splitter,
                                                                  out string commonPart, out string leftStringUncommon,
                                                                  out string rightStringUncommon)
            {
                List<string> changes = new List<string>();
                int leftIndex = 0;
                int rightIndex = 0;

                // All three outputs start empty so every exit path returns defined strings.
                rightStringUncommon = commonPart = leftStringUncommon = rightStringUncommon = "";

                while (leftIndex < leftString.Length && rightIndex < rightString.Length)
                {
                    if (leftIndex < leftString.Length - 1 && IsStringJoker(leftString.Substring(leftIndex, 2))) // check if its joker
                    {
                        leftIndex += 2;

                        if (rightIndex < rightString.Length - 1 && IsStringJoker(rightString.Substring(rightIndex, 2))) // check if its joker
                        {
                            rightIndex += 2;
                        }
                        else
                        {
                            // need to do loose compare but enough to skip one separator
                            while (leftIndex < leftString.Length && leftString[leftIndex] == splitter)
                            {
                                // Separators after the placeholder on both sides are skipped so
                                // the comparison resumes at the next word.
                                leftIndex++;
                            }

                            while (rightIndex < rightString.Length && rightString[rightIndex] == splitter)
                            {
                                rightIndex++;
                            }

                            // if we are at the end of the left string, the entire right string is one change
                            if (leftIndex >= leftString.Length)
                            {
                                // The left string ended right after the placeholder, so all
                                // remaining right text is the replacement.
                                changes.Add(rightString.Substring(rightIndex, rightString.Length - rightIndex));
                                rightIndex = rightString.Length;
                                break;
                            }
                            else if (rightIndex >= rightString.Length)
                            {
                                // Right side exhausted while left still has text; the rest of left
                                // becomes its remainder.
                                break;
                            }
                            else if (leftString.Length >= leftIndex + 2 && IsStringJoker(leftString.Substring(leftIndex, 2)))
                            {
                                // Two placeholders in a row on the left; there is no word to
                                // anchor the replacement, so the walk stops.
                                break;
                            }
                            else // find the next word in leftstring is right string
                            {
                                // Reads the next left word up to the splitter and searches for it
                                // in the rest of the right string.
                                int tmpLeftIndex = leftIndex;
                                while (tmpLeftIndex < leftString.Length && leftString[tmpLeftIndex] != splitter)
                                {
                                    tmpLeftIndex++;
                                }

                                string leftWord = leftString.Substring(leftIndex, tmpLeftIndex - leftIndex);
                                int tmpRightIndex;
                                // The anchor word is not on the right, so no replacement can be
                                // delimited.
                                if (-1 == (tmpRightIndex = rightString.IndexOf(leftWord, rightIndex, StringComparison.Ordinal)))
                                {
                                    break;
                                }
                                else // found a match
                                { 
                                    // get back the leading spaces
                                    leftIndex--;
                                    // Backs over separators before the anchor so both strings
                                    // resume on the separator and the separators are compared as
                                    // common text.
                                    while (0 < leftIndex && leftString[leftIndex] == splitter)
                                    {
                                        leftIndex--;
                                    }
                                    leftIndex++;

                                    // Same backing-up on the right, so the recorded change
                                    // excludes trailing separators, as "report" in the example.
                                    tmpRightIndex--;
                                    while (0 < tmpRightIndex && rightString[tmpRightIndex] == splitter)
                                    {
                                        tmpRightIndex--;
                                    }
                                    tmpRightIndex++;

                                    changes.Add(rightString.Substring(rightIndex, tmpRightIndex - rightIndex));
                                    rightIndex = tmpRightIndex; 
                                }
                            }
                        }
                    }
                    else if (leftString[leftIndex] == rightString[rightIndex])
                    {
                        // Ordinary equal characters; a single differing character elsewhere ends
                        // the walk.
                        commonPart += leftString[leftIndex];
                        leftIndex++;
                        rightIndex++;
                    }
                    else
                    {
                        break;
                    }
                }

                // Whatever was not consumed; Compare accepts the changes only when both remainders
                // are equal.
                leftStringUncommon = leftString.Substring(leftIndex, leftString.Length - leftIndex);
                rightStringUncommon = rightString.Substring(rightIndex, rightString.Length - rightIndex);
                
                return changes;
            }

            /// <summary>
            /// Same comparison when the caller does not need the language-neutral pieces.
            /// </summary>
            internal bool Compare(ResourceWord resourceWord, bool adjust)
            {
                List<string> lnsStrings;
                return Compare(resourceWord, adjust, out lnsStrings);
            }
            
            /// <summary>
            /// Decides whether two words are the same resource text. With adjust, '&amp;'
            /// accelerators and trailing line breaks are ignored. Words without hashes compare by
            /// text alone; different hashes never match. In Classic mode equal hashes with equal
            /// lengths match without comparing the characters. Otherwise the method returns false,
            /// but may hand back the right-side replacement pieces that let
            /// AddResourceKeyToResourceStringInfo treat the string as a composite.
            /// </summary>
            internal bool Compare(ResourceWord resourceWord, bool adjust, out List<string> languageNeutralStrings)
            {
                string localString = this._internalString;
                string otherString = resourceWord._internalString;
                languageNeutralStrings = null;

                if (adjust)
                {
                    localString = this._internalString.Replace("&", "");
                    otherString = resourceWord._internalString.Replace("&", "");

                    localString = localString.TrimEnd(new char[] { '\n', '\r' });
                    otherString = otherString.TrimEnd(new char[] { '\n', '\r' });
                }

                // Neither word came from a pseudo-loc token, so plain text equality decides.
                if ((null == this._hash) && (null == resourceWord._hash))
                {
                    return localString == otherString;
                }

                if (this._hash != resourceWord._hash)
                {
                    return false;
                }

                // Outside Classic mode every runtime hash is the fixed one, so equal hashes prove
                // nothing and an exact text match is checked first.
                if (CodeGlobalizer._codeGeneratorOptions.PlocStyle != PlocStyles.Classic)
                {
                    //perform quick check if runtime string is identical to the one that was found in the file
                    if (localString == otherString)
                    {
                        return true;
                    }
                }

                // Different lengths in Classic mode, or any text difference outside it: the other
                // word is tried as a pattern with placeholders against this word.
                if ((localString.Length != otherString.Length) || (CodeGlobalizer._codeGeneratorOptions.PlocStyle != PlocStyles.Classic))
                {
                    // if local string contains localized string found in the file, we give it another try 
                    // This may happen when there are multiple strings containing the same substring and the whiter one 
                    // was picked up
                    string commonPart;
                    string leftStringUncommon;
                    string rightStringUncommon;
                    languageNeutralStrings = GetCommonPartOfTwoStrings(otherString, localString, ' ',
                                                                       out commonPart, out leftStringUncommon,
                                                                       out rightStringUncommon);

                    // Differing remainders mean the pattern did not cover the whole string, so the
                    // pieces are discarded.
                    if (leftStringUncommon != rightStringUncommon)
                    {
                        languageNeutralStrings = null;
                    }
                    return false;
                }
                // Reached only in Classic mode with equal hashes and equal lengths.
                return true;
            }
                
        }

        /// <summary>
        /// Reads every element whose name contains "Map" and keeps pairs that have both From and To
        /// attributes; incomplete pairs are dropped and the attribute values reset per element.
        /// Rows are appended, so calling it twice duplicates entries. The resolver is cleared so
        /// external references in the file are not fetched.
        /// </summary>
        internal static void BuildPseudoLocTable(string fileName)
        {
            XmlTextReader reader = new XmlTextReader(fileName);
            reader.XmlResolver = null;

            string fromValue = null;
            string toValue = null;
            try
            {
                // A missing file leaves the table unchanged rather than failing.
                if (!File.Exists(fileName))
                {
                    return;
                }

                while (reader.Read())
                {
                    if (XmlNodeType.Element == reader.NodeType)
                    {
                        if (reader.Name.Contains("Map"))
                        {
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "From") fromValue = reader.Value;
                                    else if (reader.Name == "To") toValue = reader.Value;
                                }
                                if(null != fromValue && null != toValue)
                                {
                                    _pseudoLocTable.Add(new FromToPseudoLocEntry(fromValue, toValue));
                                }
                                toValue = null;
                                fromValue = null;
                            }
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Linear search returning the plain text of the first row whose pseudo-loc characters
        /// include plChar, or null.
        /// </summary>
        internal static string FindPseudoLocChar(string plChar)
        {
            foreach (FromToPseudoLocEntry entry in _pseudoLocTable)
            {
                if (entry._to.Contains(plChar))
                {
                    return entry._from;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a pseudo-localized string back into plain text. Each token's text loses trailing
        /// spaces and everything from the last " !" onward, repeated, so "Open !!! !!" becomes
        /// "Open !!!" and then "Open". The phrase is rebuilt from its parts, and in Classic mode
        /// the remaining characters above 127 are mapped through the table.
        /// </summary>
        internal static string ConvertPseudoLocStringToEnu(string inString)
        {
            // In NoStringBrackets style the text after the hash has no brackets of its own; they
            // are added so Phrase sees a normal "[hash][text]" token.
            if (_codeGeneratorOptions.PlocStyle == PlocStyles.NoStringBrackets)
            {
                //[01D7123][aaa] -> [01D7123]aaa[] 
                if (7 < inString.Length && inString[0] == '[' && inString[6] == ']') 
                {
                    inString = inString.Insert(7, "[");
                    inString = inString + "]";
                }
            }

            // Parsed without language-neutral extraction or single-resource correction so the word
            // layout matches the original string and rebuilds cleanly.
            Phrase PLPhrase = new Phrase(inString, false, false, false);
            for (int i = 0; i < PLPhrase.ResourceWordCount; ++i)
            {
                ResourceWord resWord = PLPhrase.GetResourceWordAt(i);
                if (null == resWord)
                {
                    continue;
                }

                resWord._internalString = resWord._internalString.TrimEnd(new char[] { ' ' });

                int pseudoLocIndex = resWord._internalString.LastIndexOf(" !", StringComparison.Ordinal);
                while (pseudoLocIndex != -1)
                {
                    resWord._internalString = resWord._internalString.Remove(pseudoLocIndex, resWord._internalString.Length - pseudoLocIndex);
                    pseudoLocIndex = resWord._internalString.LastIndexOf(" !", StringComparison.Ordinal);
                }

                PLPhrase.SetResourceWordAt(i, resWord);
            }

            string enuString = PLPhrase.ReconstructFromComponents();

            if (null == _codeGeneratorOptions || _codeGeneratorOptions.PlocStyle == PlocStyles.Classic)
            {
                enuString = ReplacePseudoLocCharactersWithEnu(enuString);
            }
            return enuString;
        }

        /// <summary>
        /// Replaces every character above 127 using the pseudo-loc table; each replacement acts on
        /// all occurrences at once. An unmapped character is deleted and the index steps back so
        /// the character that moved into its place is examined too.
        /// </summary>
        internal static string ReplacePseudoLocCharactersWithEnu(string inString)
        {
            for (int i = 0; i < inString.Length; i++)
            {
                // PL character is anything above 127
                if ((short)inString[i] > 127)
                {
                    string str = FindPseudoLocChar(inString[i].ToString());
                    if (null != str)
                    {
                        inString = inString.Replace(inString[i].ToString(), str);
                    }
                    else
                    {
                        inString = inString.Replace(inString[i].ToString(), "");
                        i--;
                    }
                }
            }
            return inString;
        }

        /// <summary>
        /// Builds the identifier part of a variable name from resource text. Pseudo-loc decoration
        /// is removed, control characters dropped, punctuation spelled out, the text capped at 25
        /// characters, spaces removed and the first letter capitalized. Example: "open file.txt"
        /// becomes "open fileDottxt" and then "OpenfileDottxt". Null stays null; text that ends up
        /// empty becomes "Unknown".
        /// </summary>
        internal static string RemoveSyntaxInvalidCharactersAndSpaces(string inString)
        {
            if (inString == null)
            {
                return null;
            }
            string tmpString = ConvertPseudoLocStringToEnu(inString);

            tmpString = tmpString.Replace("\t", "");
            tmpString = tmpString.Replace("\r", "");
            tmpString = tmpString.Replace("\n", "");
            tmpString = tmpString.Replace("\0", "");

            // Order matters in this chain: "%s" and the other placeholders are removed before a
            // lone '%' becomes "Prcnt", otherwise "%s" would turn into "Prcnts".
            tmpString = tmpString.Replace("&", "");          //KeyboardAttribute in Native Apps
            tmpString = tmpString.Replace(":", "Cln");
            tmpString = tmpString.Replace(".", "Dot");
            tmpString = tmpString.Replace("#", "Pnd");       //e.g. as jump mark in internet explorer
            tmpString = tmpString.Replace("$", "Dlr");
            tmpString = tmpString.Replace("-", "Dash");
            tmpString = tmpString.Replace("+", "Plus");
            tmpString = tmpString.Replace(">", "Greater");
            tmpString = tmpString.Replace("<", "Less");
            tmpString = tmpString.Replace("(", "Lprs");
            tmpString = tmpString.Replace(")", "Rprs");

            tmpString = tmpString.Replace("*", "Star"); //e.g. as an file mask in Main Menu\Edit (Win32String)
            tmpString = tmpString.Replace("=", "Eql");
            tmpString = tmpString.Replace("[", "Lbrkt");     //It is a Pseudo-Loc Mark
            tmpString = tmpString.Replace("]", "Rbrkt");     //It is a Pseudo-Loc Mark
            tmpString = tmpString.Replace("%s", "");     //marks a parameter in HTMLString
            tmpString = tmpString.Replace("%1", "");
            tmpString = tmpString.Replace("%2", "");
            tmpString = tmpString.Replace("%3", "");
            tmpString = tmpString.Replace("%4", "");
            tmpString = tmpString.Replace("%5", "");
            tmpString = tmpString.Replace("%d", "");     //marks a parameter in HTMLString
            tmpString = tmpString.Replace("'", "Qut");       //It is not supported in resx files :((
            tmpString = tmpString.Replace("\\", "Bslsh");    //It is an escaping symbol
            tmpString = tmpString.Replace("/", "Slsh");
            tmpString = tmpString.Replace("_", "Undr");
            tmpString = tmpString.Replace("!", "Excl");
            tmpString = tmpString.Replace("?", "Qust");
            tmpString = tmpString.Replace("%", "Prcnt");
            tmpString = tmpString.Replace("\"", "");
            tmpString = tmpString.Replace(",", "Cma");

            // Only outer spaces are trimmed here; inner spaces still mark word boundaries for the
            // truncation below.
            tmpString = tmpString.Trim(new char[] { ' ' });

            // Drops whole trailing words while the text is too long, or cuts at 25 characters when
            // no space is left. Example: "this is a very long label text" (30 characters) loses "
            // text" and stops at 25.
            while (tmpString.Length > _maxLengthResKeyVar)
            {
                int pos = tmpString.LastIndexOf(" ", StringComparison.Ordinal);
                if (pos == -1)
                {
                    tmpString = tmpString.Substring(0, _maxLengthResKeyVar);
                }
                else
                {
                    tmpString = tmpString.Substring(0, pos);
                }
            }

            // Spaces are removed only after truncation, so cuts fall on word boundaries.
            tmpString = tmpString.Replace(" ", "");
            if (0 < tmpString.Length)
            {
                // Capitalizes the first character by inserting its upper-case form after it and
                // dropping the original.
                char inChar = tmpString[0];
                tmpString = tmpString.Insert(1, inChar.ToString().ToUpper(CultureInfo.CurrentCulture));
                tmpString = tmpString.Substring(1);
            }
            else
            {
                tmpString = _unknownWord;
            }

            return tmpString;
        }


        private enum SearchMatchingBracketDirection
        {
            Left,
            Right
        };


        /// <summary>
        /// Sorts the list in place with the default comparer and compacts equal neighbours, keeping
        /// one of each; the same list object is returned. Example: [b, a, b] becomes [a, b].
        /// Callers then rely on the sorted order for BinarySearch.
        /// </summary>
        private static ArrayList RemoveDuplicates(ArrayList array)
        {
            if (array.Count == 0) return array;
            array.Sort();
            int p = 0;
            for (int i = 0; i < array.Count; )
            {
                while (i < array.Count && (array[p] as string) == (array[i] as string)) i++;
                if (i == array.Count) break;
                array[++p] = array[i];
            }
            while (array.Count != p + 1) array.RemoveAt(array.Count - 1);
            return array;
        }


        /// <summary>
        /// Finds parameterName='value' in the segment of a query id that begins at startIndex.
        /// Segments are separated by the character at position 1 of the string, the one right after
        /// the opening quote. Returns the index of the value's first character, or -1, with
        /// valueLength, the segment end, and elementOrdinal, the number of delimiters from the
        /// segment end to the end of the string (0 for the last segment).
        /// </summary>
        private static int IndexOfNextParameterValue(string inputString, string parameterName,
                                                     int startIndex, out int valueLength, out int endScreenIdIndex, out int elementOrdinal)
        {
            int parameterEntryIndex;
            valueLength = -1;
            elementOrdinal = 0; 

            char trimmerChar = inputString[1];
            parameterEntryIndex = inputString.IndexOf(trimmerChar, startIndex);
            endScreenIdIndex = (-1 != parameterEntryIndex) ? parameterEntryIndex : inputString.Length;

            // A match counts only at the start of the string or after the delimiter, '(', ',', '
            // ', '&', '|' or ']'; otherwise the search start moves on by one. This keeps "Name"
            // from matching inside "ClassName".
            while (startIndex < endScreenIdIndex)
            {
                parameterEntryIndex = inputString.IndexOf(parameterName, startIndex, StringComparison.Ordinal);
                if ((-1 == parameterEntryIndex) || (parameterEntryIndex > endScreenIdIndex))
                {
                    return -1;
                }

                if ((0 < parameterEntryIndex) &&
                    (trimmerChar != inputString[parameterEntryIndex - 1]) &&
                    ('(' != inputString[parameterEntryIndex - 1]) &&
                    (',' != inputString[parameterEntryIndex - 1]) &&
                    (' ' != inputString[parameterEntryIndex - 1]) &&
                    ('&' != inputString[parameterEntryIndex - 1]) &&
                    ('|' != inputString[parameterEntryIndex - 1]) &&
                    (']' != inputString[parameterEntryIndex - 1])
                    )
                {
                    startIndex++;
                }
                else
                {
                    break;
                }
            }

            // After the name only spaces may come before '='; anything else, as in "NameX", means
            // no match.
            parameterEntryIndex += parameterName.Length;
            int i = parameterEntryIndex;
            while (endScreenIdIndex > i)
            {
                if (' ' == inputString[i])
                {
                    i++;
                    continue;
                }
                else if ('=' == inputString[i])
                {
                    break;
                }
                else
                {
                   return -1;
                }
            }

            // Skips spaces and '>' up to the opening quote; a doubled quote here is skipped as a
            // pair.
            i++;
            while (endScreenIdIndex > i)
            {
                if (' ' == inputString[i] || '>' == inputString[i])
                {
                    i++;
                    continue;
                }
                else if ('\'' == inputString[i])
                {
                    if ((i < endScreenIdIndex - 1) && ('\'' == inputString[i + 1]))
                    {
                        i++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    return -1;
                }

                i++;
            }

            // Scans for the closing quote, treating '' as an escaped quote inside the value;
            // reaching the segment end without one means an unterminated value and -1.
            int startOfValueIndex = i;
            int endOfValue = startOfValueIndex + 1;
            while (endScreenIdIndex > endOfValue)
            {
                if ('\'' == inputString[endOfValue])
                {
                    if ((endOfValue < endScreenIdIndex - 1) && (inputString[endOfValue + 1] == '\''))
                    {
                        endOfValue++;
                    }
                    else
                    {
                        break;
                    }
                }
                endOfValue++;
            }

            if (endOfValue == endScreenIdIndex)
            {
                return -1;
            }

            // Length excludes both quotes but keeps escaped pairs; for 'It''s' it is 5, and
            // UpdateResourceStringInfoTable collapses the pair later.
            valueLength = endOfValue - startOfValueIndex - 1;
            i = endScreenIdIndex;
            // Counts delimiters after the segment, stepping past the character that follows each
            // one.
            while (-1 != (i = inputString.IndexOf(trimmerChar, i)))
            {
                i++;
                elementOrdinal++;
                i++;
            }
            return startOfValueIndex + 1;
        }

        /// <summary>
        /// Opens or closes a collapsible region in the target language; formats without a branch
        /// get an empty string. VB names are quoted, so double quotes inside become single quotes,
        /// and the VB closing line carries no name. The script formats get plain comment banners.
        /// </summary>
        internal string GenerateRegionCode(string regionName, bool endRegion)
        {
            string result = "";

            if (!endRegion)
            {
                if (this._codeFormat == CodeFormat.CSMsaaPlayback)
                {
                    result = "\t#region " + regionName;
                }
                else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback || this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                {
                    result = "\t#pragma region " + regionName;
                }
                else if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                {
                    regionName = regionName.Replace("\"", "'");
                    result = "\t#Region \"" + regionName + "\"";
                }
                else if (this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
                {
                    result = "' < =========== Region =========== >" + regionName;
                }
                else if (this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                {
                    result = "// < =========== Region =========== >" + regionName;
                }
            }
            else
            {
                if (this._codeFormat == CodeFormat.CSMsaaPlayback)
                {
                    result = "\t#endregion " + regionName;
                }
                else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback || this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                {
                    result = "\t#pragma endregion " + regionName;
                }
                else if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                {
                    result = "\t#End Region ";
                }
                else if (this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
                {
                    result = "' < =========== End Region =========== >" + regionName;
                }
                else if (this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                {
                    result = "// < =========== End Region =========== >" + regionName;
                }
            }
            return result;
        }


        /// <summary>
        /// Splits a string containing "[hash][text]" tokens into a base word holding "%s"
        /// placeholders and child words that fill them in order. Example: "Save [ABCDE][File] now"
        /// becomes base "%s %s %s" with children "Save", "File" (hash ABCDE) and "now";
        /// ReconstructFromComponents puts them back together. Index 0 of the word accessors is the
        /// base, index i is child i - 1.
        /// </summary>
        internal class Phrase
        {
            /// <summary>
            /// Placeholder left in the base where a child was cut out; ReconstructFromComponents
            /// fills placeholders left to right.
            /// </summary>
            internal const string _formattingSymbol = "%s";
            internal string _actualString = null;
            internal ResourceWord _baseResourseWord = null;
            /// <summary>
            /// Snapshot of the base right after parsing. Compare and Contains work on it, so later
            /// key assignments or rewrites of _baseResourseWord do not change how the phrase
            /// matches.
            /// </summary>
            internal ResourceWord _baseResourseWordOriginal = null;
            internal ArrayList _childComponents = null;

            /// <summary>
            /// Runs every parsing step: language-neutral extraction, component check and, in
            /// Classic mode, single-resource correction.
            /// </summary>
            internal Phrase(string originalString)
            {
                InitializePhrase(originalString, true, true, true);
            }

            internal Phrase(string originalString, 
                            bool extractLanguageNeutralStringsFromBase, 
                            bool verifyComponentLevel, 
                            bool correctIfSingleResource)
            {
                InitializePhrase(originalString, 
                                 extractLanguageNeutralStringsFromBase, 
                                 verifyComponentLevel, 
                                 correctIfSingleResource);
            }
            
            /// <summary>
            /// The steps depend on each other: tokens must be cut out first, a lone complex token
            /// is re-parsed next, then literal text is split off and finally identical hashes may
            /// be merged. The snapshot is taken last so it reflects the finished parse.
            /// </summary>
            private void InitializePhrase(string originalString, 
                                          bool extractLanguageNeutralStringsFromBase, 
                                          bool verifyComponentLevel, 
                                          bool correctIfSingleResource)
            {
                this._actualString = originalString;

                this._childComponents = new ArrayList();
                CreateBaseStringAndComponents();
                ConvertComplexResourceWordToPhrase(_baseResourseWord);
                if (extractLanguageNeutralStringsFromBase)
                {
                    ExtractLanguageNeutralStringsFromBase();
                }
                if (verifyComponentLevel)
                {
                    VerifyComponentLevel();
                }
                if ((CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.Classic) && correctIfSingleResource)
                {
                    CorrectIfSingleResourceString();
                }
                _baseResourseWordOriginal = new ResourceWord(_baseResourseWord);
            }

            /// <summary>
            /// Copy whose ResourceWord children and base words are new objects; children of other
            /// types are shared with the source.
            /// </summary>
            internal Phrase(Phrase phrase)
            {
                this._actualString = phrase._actualString;
                this._baseResourseWord = (null == phrase._baseResourseWord) ? null : new ResourceWord(phrase._baseResourseWord);
                this._baseResourseWordOriginal = (null == phrase._baseResourseWordOriginal) ? null : new ResourceWord(phrase._baseResourseWordOriginal);

                if(null != phrase._childComponents)
                {
                    this._childComponents = new ArrayList();
                    for (int i = 0; i < phrase._childComponents.Count; i++)
                    {
                        if (typeof(ResourceWord) == phrase._childComponents[i].GetType())
                        {
                            this._childComponents.Add(new ResourceWord((ResourceWord)phrase._childComponents[i]));
                        }
                        else
                        {
                            this._childComponents.Add(phrase._childComponents[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Walks from the "][" at midIndex to the matching outer bracket, counting nested
            /// brackets; to the right it starts after "][", to the left just before it. Returns the
            /// index where the count reaches zero. Running off the right end gives Length - 1,
            /// which callers check for ']'; running off the left end gives -1.
            /// </summary>
            private static int FindMatchingBracket(string sourceString, int midIndex, SearchMatchingBracketDirection direction)
            {
                int bracketsCount = 1;
                int incrementDecrement = direction == SearchMatchingBracketDirection.Right ? 1 : -1;
                int endIndex = direction == SearchMatchingBracketDirection.Right ? midIndex + 2 : midIndex - 1;
                for (;
                     0 <= endIndex && endIndex < sourceString.Length;
                     endIndex += incrementDecrement)
                {
                    if ('[' == sourceString[endIndex])
                    {
                        bracketsCount = direction == SearchMatchingBracketDirection.Right ? bracketsCount + 1 : bracketsCount - 1;
                    }
                    else if (']' == sourceString[endIndex])
                    {
                        bracketsCount = direction == SearchMatchingBracketDirection.Right ? bracketsCount - 1 : bracketsCount + 1;
                    }

                    if (0 == bracketsCount)
                    {
                        break;
                    }
                }

                if (sourceString.Length == endIndex)
                {
                    endIndex--;
                }
                return endIndex;
            }

            /// <summary>
            /// Accepts only hashes of exactly HASH_LENGTH characters without '%', tab or line
            /// breaks; anything else is text that merely contains "][".
            /// </summary>
            private static bool IsHashValid(string hashString)
            {
                // hash is PL5-compliant. It should not have any separators and formatting symbols
                if ((HASH_LENGTH != hashString.Length) ||
                    (-1 != hashString.IndexOfAny(new char[] { '%', '\n', '\t', '\r' })))
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Cuts each valid token out of _actualString, replacing it with "%s" and adding its
            /// text as a child. If a token spans the whole string, it becomes the base word with
            /// its hash and parsing stops. What remains becomes the base, Complex when any child
            /// was found. Example: "[ABCDE][Open]" gives base "Open", hash ABCDE, no children.
            /// </summary>
            private void CreateBaseStringAndComponents()
            {
                string hashString = null;
                string inputString = this._actualString;
                for (int middleIndex = inputString.IndexOf("][", StringComparison.Ordinal);
                     (-1 != middleIndex) && (middleIndex < inputString.Length);
                     middleIndex = inputString.IndexOf("][", middleIndex, StringComparison.Ordinal))
                {
                    PLStringIndexes plStringIndexes = new PLStringIndexes(FindMatchingBracket(inputString, middleIndex, SearchMatchingBracketDirection.Left),
                                                                          middleIndex,
                                                                          FindMatchingBracket(inputString, middleIndex, SearchMatchingBracketDirection.Right));

                    // The hash lies between the opening '[' and "][".
                    hashString = inputString.Substring(plStringIndexes._beginIndex + 1, plStringIndexes._midIndex - plStringIndexes._beginIndex - 1);

                    if (!IsHashValid(hashString))
                    {
                        // Not a hash; the search continues at the next "][".
                        middleIndex++;
                        continue;
                    }

                    // ok we have begin index on some '[' character
                    // we have a middle index, since we know between which square brackets there should be the "]["
                    // we have end index on some ']' character
                    // we have hash
                    // we need to check if we are happy with the contents of square brackets
                    // the string can contain square brackets
                    if (']' == inputString[plStringIndexes._endIndex])
                    {
                        // we have a balanced string. Let's get the base string
                        string baseResourceString = inputString.Substring(plStringIndexes._midIndex + 2,
                                                                            plStringIndexes._endIndex - plStringIndexes._midIndex - 2);

                        // The token text is Complex when it holds a nested "[..][..]" token of its
                        // own; ConvertComplexResourceWordToPhrase later splits such text.
                        int indexClosingBracket=0;
                        // now base string has to be tested for format strings
                        bool baseStringHasPercent = 
                                (-1 != (indexClosingBracket = baseResourceString.IndexOf("[", 0, StringComparison.Ordinal))) &&
                                (-1 != (indexClosingBracket = baseResourceString.IndexOf("][", indexClosingBracket, StringComparison.Ordinal))) &&
                                (-1 != baseResourceString.IndexOf("]", indexClosingBracket, StringComparison.Ordinal))
                             ;
                        // The whole token, brackets included, is removed from the working string.
                        inputString = inputString.Remove(plStringIndexes._beginIndex, plStringIndexes._endIndex - plStringIndexes._beginIndex + 1);

                        // Nothing outside the token: the token itself is the base word.
                        if (0 == inputString.Length)
                        {
                            this._baseResourseWord = new ResourceWord(baseResourceString,
                                                                      baseStringHasPercent ? ResKeyClass.Complex : ResKeyClass.Simple,
                                                                      hashString);
                            return;
                        }

                        inputString = inputString.Insert(plStringIndexes._beginIndex, _formattingSymbol);
                        this._childComponents.Add(new ResourceWord(baseResourceString,
                                                                   baseStringHasPercent ? ResKeyClass.Complex : ResKeyClass.Simple,
                                                                   hashString));
                    }
                    else
                    {
                        // something wrong with the brackets pattern, we simply abandon PL for this candidate
                        break;
                    }

                    // Resumes searching inside the inserted "%s", right after the token's old
                    // start, so the next "][" after it is found.
                    middleIndex = plStringIndexes._beginIndex - 1 + _formattingSymbol.Length;
                }
                this._baseResourseWord = new ResourceWord(inputString, 
                                                          (_childComponents.Count > 0) ? ResKeyClass.Complex : ResKeyClass.Simple, 
                                                          null);
            }

            /// <summary>
            /// Handles a string that is one token whose text holds further tokens. Example:
            /// "[ABCDE][Open [FGHIJ][file]]" first gives a Complex base "Open [FGHIJ][file]" with
            /// hash ABCDE; re-parsing yields base "Open %s" with child "file" (hash FGHIJ). The
            /// hash ABCDE stays on the base.
            /// </summary>
            private void ConvertComplexResourceWordToPhrase(ResourceWord resourceWord)
            {
                if ((ResKeyClass.Complex != resourceWord._resKeyClass) || 
                    (0 < this._childComponents.Count))
                {
                    return;
                }
                // Parsed without language-neutral extraction, so "Open" stays in the base text.
                Phrase phrase = new Phrase(resourceWord._internalString, false, true, true);
                this._childComponents = (ArrayList)phrase._childComponents.Clone();
                this._baseResourseWord._internalString = phrase._baseResourseWord._internalString;
                this._baseResourseWord._resKeyClass = phrase._baseResourseWord._resKeyClass;
            }

            /// <summary>
            /// Only for a base without a hash: literal text between placeholders is moved into new
            /// Simple children with no hash, in position order, leaving the base as placeholders
            /// separated by whitespace. Example: base "Save %s now" with child "File" becomes "%s
            /// %s %s" with children "Save", "File", "now". A base with placeholders but no children
            /// is left alone.
            /// </summary>
            internal void ExtractLanguageNeutralStringsFromBase()
            {
                if (null != this._baseResourseWord._hash)
                {
                    return;
                }

                bool lastAdd = false;

                int beginIndex, childInsertIndex;
                beginIndex = childInsertIndex = 0;

                int idx = this._baseResourseWord._internalString.IndexOf(_formattingSymbol, StringComparison.Ordinal);
                if ((-1 != idx) && (0 == this._childComponents.Count))
                {
                    // format strings are present but there are no components
                    return;
                }
                
                while (-1 != idx)
                {
                    // Steps back over whitespace so it stays in the base and the child holds only
                    // the literal text.
                    while ((beginIndex <= (idx - 1)) &&
                           ((' ' == this._baseResourseWord._internalString[idx - 1]) ||
                               ('\r' == this._baseResourseWord._internalString[idx - 1]) ||
                               ('\n' == this._baseResourseWord._internalString[idx - 1]) ||
                               ('\t' == this._baseResourseWord._internalString[idx - 1])
                           )
                    )
                    {
                        idx--;
                    }

                    string leadingString = this._baseResourseWord._internalString.Substring(beginIndex, idx - beginIndex);
                    if (0 < leadingString.Length)
                    {
                        // The literal is replaced by a placeholder in the base and inserted at the
                        // child position matching that placeholder.
                        this._baseResourseWord._internalString = this._baseResourseWord._internalString.Remove(beginIndex, idx - beginIndex);
                        this._baseResourseWord._internalString = this._baseResourseWord._internalString.Insert(beginIndex, _formattingSymbol);
                        this._childComponents.Insert(childInsertIndex, new ResourceWord(leadingString, ResKeyClass.Simple, null));
                    }

                    // The trailing literal after the last placeholder has been handled.
                    if (lastAdd)
                    {
                        return;
                    }

                    // childInsertIndex doesn't have to be just incremented. It has to be maintained
                    // we are in the middle of the baseResWord now, but between leavesand splitters
                    // which means that childInsertIndex which formerly pointer to the next child is now gone
                    if (this._childComponents.Count < ++childInsertIndex)
                    {
                        // no components are left
                        // edge case - child has been removed but there is a formatting string at the end
                        return;
                    }
                    // Moves past the placeholder just processed and any whitespace to the start of
                    // the next literal.
                    beginIndex += _formattingSymbol.Length;

                    while ((beginIndex < this._baseResourseWord._internalString.Length) &&
                           ((' ' == this._baseResourseWord._internalString[beginIndex]) ||
                               ('\r' == this._baseResourseWord._internalString[beginIndex]) ||
                               ('\n' == this._baseResourseWord._internalString[beginIndex]) ||
                               ('\t' == this._baseResourseWord._internalString[beginIndex]))
                          )
                    {
                        beginIndex++;
                    }
                    // No further placeholder: the rest of the base is the last literal to split
                    // off.
                    if (-1 == (idx = this._baseResourseWord._internalString.IndexOf(_formattingSymbol, beginIndex, StringComparison.Ordinal)))
                    {
                        idx = this._baseResourseWord._internalString.Length;
                        lastAdd = true;
                    }
                }
            }

            private void VerifyComponentLevel()
            {
                for (int i = 0; i < this._childComponents.Count; i++)
                {
                    if (typeof(ResourceWord) == this._childComponents[i].GetType())
                    {
                        ResourceWord resourceWord = (ResourceWord)this._childComponents[i];
                        if (resourceWord._resKeyClass == ResKeyClass.Complex) 
                        {
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Classic mode only. When every hashed word carries the same hash, and at least two
            /// do, the phrase is treated as one resource: the base takes that hash and the full
            /// original text and the children are dropped. Example: "[ABCDE][Open] [ABCDE][file]"
            /// becomes one Simple base with hash ABCDE. Words without a hash before the first
            /// hashed word do not break the check; a different hash later ends it with no change.
            /// </summary>
            private void CorrectIfSingleResourceString()
            {
                if (0 == this._childComponents.Count)
                {
                    return;
                }

                string common = null;
                int common_count = 0;
                for (int i = 0; i < this.ResourceWordCount; i++)
                {
                    ResourceWord resourceWord = GetResourceWordAt(i);
                    if (null == common)
                    {
                        if (null != resourceWord._hash)
                        {
                            common = resourceWord._hash;
                            common_count = 1;
                        }
                    }
                    else
                    {
                        if (resourceWord._hash == common)
                        {
                            common_count++;
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                if ((1 < common_count) && (null != common))
                {
                    // in this case compose resource token based on actual element
                    // customer might have wanted to do that anyway
                    this._baseResourseWord._hash = common;
                    this._baseResourseWord._internalString = this._actualString;
                    this._baseResourseWord._resKeyClass = ResKeyClass.Simple;

                    this._childComponents.Clear();
                }
            }

            /// <summary>
            /// Children plus the base word.
            /// </summary>
            internal int ResourceWordCount
            {
                get
                {
                    return this._childComponents.Count + 1;
                }
            }
            
            /// <summary>
            /// Children that are not ResourceWord objects come back as null, and callers skip them.
            /// </summary>
            internal ResourceWord GetResourceWordAt(int index)
            {
                if (0 == index)
                {
                    return this._baseResourseWord;
                }
                else if (index - 1 < this._childComponents.Count)
                {
                    if (typeof(ResourceWord) == this._childComponents[index - 1].GetType())
                    {
                        ResourceWord resourceWord = (ResourceWord)this._childComponents[index - 1];
                        return resourceWord;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            internal void SetResourceWordAt(int index, ResourceWord resourceWord)
            {
                if (0 == index)
                {
                    this._baseResourseWord = resourceWord;
                }
                else if (index - 1 < this._childComponents.Count)
                {
                    this._childComponents[index - 1] = resourceWord;
                }
            }

            /// <summary>
            /// Rebuilds the text by filling the first remaining "%s" with each child in turn.
            /// Example: base "%s %s %s" with "Save", "File", "now" gives "Save File now". A null
            /// child leaves its placeholder for the next child. A missing base returns the original
            /// string.
            /// </summary>
            internal string ReconstructFromComponents()
            {
                int formattingSymbolIndex;

                ResourceWord rWord = GetResourceWordAt(0);
                if (null == rWord)
                {
                    return this._actualString;
                }

                string formattedReconstructedString = rWord._internalString;

                for (int rWordIndex = 1; rWordIndex < this.ResourceWordCount; rWordIndex++)
                {
                    if (-1 != (formattingSymbolIndex = formattedReconstructedString.IndexOf(_formattingSymbol, StringComparison.Ordinal)))
                    {
                        ResourceWord fillerResourceWord = GetResourceWordAt(rWordIndex);
                        if (null != fillerResourceWord)
                        {
                            formattedReconstructedString = formattedReconstructedString.Remove(formattingSymbolIndex, _formattingSymbol.Length);
                            formattedReconstructedString = formattedReconstructedString.Insert(formattingSymbolIndex, fillerResourceWord._internalString);
                        }
                    }
                }

                return formattedReconstructedString;
            }

            /// <summary>
            /// Makes sure every word carries at least one key before code generation. A base
            /// without a hash gets a default Complex or language-neutral key. A hashed base alone
            /// in its phrase has its keys marked Simple. A hashed base with children has its first
            /// key marked Complex and seeds a composite name, to which each child's first variable
            /// text is appended below.
            /// </summary>
            internal void UpdateResourceKeysForAllComponents()
            {
                ResourceWord baseResourceWord = GetResourceWordAt(0);
                if (null != baseResourceWord)
                {
                    // A base without a hash should hold no real keys; the conflict is reported and
                    // the children are left untouched.
                    if ((null == baseResourceWord._hash) && (null != baseResourceWord._resourceWordKeys))
                    {
                        CodeGlobalizer.ProcessErrorMessages("Non-globalized base resource word contains valid resource keys: " + baseResourceWord._internalString +
                                                            "\r\nPhrase: " + this._actualString,
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    if (null == baseResourceWord._hash)
                    {
                        if ( ResKeyClass.Complex == baseResourceWord._resKeyClass)
                        {
                            CreateDefaultResKeyForResourceWord(baseResourceWord, ResKeyClass.Complex, this._actualString);
                        }
                        else
                        {
                            CreateDefaultResKeyForResourceWord(baseResourceWord, ResKeyClass.LanguageNeutral, this._actualString);
                        }
                    }
                    else if(1 == this.ResourceWordCount)
                    {
                        // A single hashed word with keys is an ordinary resource; without keys it
                        // becomes a language-neutral literal.
                        if (null != baseResourceWord._resourceWordKeys)
                        {
                            foreach (ResourceKeyInfo keyInfo in baseResourceWord._resourceWordKeys)
                            {
                                keyInfo._resKeyClass = ResKeyClass.Simple;
                            }
                        }
                        else
                        {
                            CreateDefaultResKeyForResourceWord(baseResourceWord,
                                                                ResKeyClass.LanguageNeutral,
                                                                (CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.Classic) ? 
                                                                                                this._actualString :
                                                                                                baseResourceWord._internalString);
                        }
                    } 
                    // it is simple string however it has children
                    // this happens when some strings are globalized under the top element and others are not
                    // starting from version 1.1 - simple strings will always have language neutral strings under them
                    // divided by format symbol "%s" 
                    // if we find that language neutral strings are not necessary, we 
                    // combine them under one resource key
                    else
                    {
                        if (null != baseResourceWord._resourceWordKeys)
                        {
                            // Only the first key feeds the composite; extra keys are reported as a
                            // warning but kept.
                            if (1 != baseResourceWord._resourceWordKeys.Count)
                            {
                                string resourceKeys = "";
                                foreach (ResourceKeyInfo keyInfo in baseResourceWord._resourceWordKeys)
                                {
                                    resourceKeys += keyInfo._actualKey + "\r\n";
                                }
                                CodeGlobalizer.ProcessErrorMessages("Complex base resource word contains multiple resource keys:\r\n\r\n" + resourceKeys +
                                                                    "\r\nin Phrase: " + this._actualString,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.DefaultDesktopOnly);
                            }
                            baseResourceWord._resourceWordKeys[0]._resKeyClass = ResKeyClass.Complex;
                            baseResourceWord._resourceWordKeys[0]._resKeyVariableForComposite =
                                baseResourceWord._resourceWordKeys[0]._resKeyVariable;
                        }
                        else
                        {
                            CreateDefaultResKeyForResourceWord(baseResourceWord, ResKeyClass.LanguageNeutral,
                                                                (CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.Classic) ?
                                                                                                this._actualString :
                                                                                                baseResourceWord._internalString);
                        }
                    }
                }

                // Children without a hash become language-neutral literals; hashed children with
                // keys are marked Simple; hashed children without keys become literals too,
                // including the token brackets in Classic mode.
                for (int i = 1; i < this.ResourceWordCount; i++)
                {
                    ResourceWord subResourceWord = GetResourceWordAt(i);
                    if (null == subResourceWord)
                    {
                        continue;
                    }

                    if (null == subResourceWord._hash)
                    {
                        CreateDefaultResKeyForResourceWord(subResourceWord, 
                                                            ResKeyClass.LanguageNeutral, 
                                                            subResourceWord._internalString);
                    }
                    else if (null != subResourceWord._resourceWordKeys)
                    {
                        foreach (ResourceKeyInfo keyInfo in subResourceWord._resourceWordKeys)
                        {
                            keyInfo._resKeyClass = ResKeyClass.Simple;
                        }
                    }
                    else
                    {
                        string internalString = CodeGlobalizer._codeGeneratorOptions.PlocStyle != PlocStyles.Classic ? subResourceWord._internalString:
                                                "[" + subResourceWord._hash + "][" + subResourceWord._internalString + "]";
                        CreateDefaultResKeyForResourceWord(subResourceWord,
                                                            ResKeyClass.LanguageNeutral,
                                                            internalString);
                    }

                    // Composite names grow only when the base's first key was seeded above.
                    // Example: base text "Open %s" and child "file" give "Open %sfile", which
                    // GenerateResKeyCode cleans to "cmplxKeyOpenfile".
                    if (null != baseResourceWord._resourceWordKeys[0]._resKeyVariableForComposite)
                    {
                        baseResourceWord._resourceWordKeys[0]._resKeyVariableForComposite += subResourceWord._resourceWordKeys[0]._resKeyVariable;
                    }
                }
            }


            /// <summary>
            /// Quick pre-check before matching a key to this phrase. In Classic mode only the hash
            /// is looked for in the original string. Otherwise, after removing '&amp;' and trailing
            /// line breaks, the texts are split on each separator in turn and any shared non-empty
            /// word that is not itself a separator counts. Example: "Open file" and "file" share
            /// "file".
            /// </summary>
            internal bool Contains(ResourceWord resourceWord)
            {
                if (CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.Classic)
                {
                    return this._actualString.Contains(resourceWord._hash);
                }
                else
                {
                    string localString = this._baseResourseWordOriginal._internalString.Replace("&", "");
                    string otherString = resourceWord._internalString.Replace("&", "");

                    localString = localString.TrimEnd(new char[] { '\n', '\r' });
                    otherString = otherString.TrimEnd(new char[] { '\n', '\r' });

                    bool isContained = false;
                    foreach (char splitter in _splitters)
                    {
                        string[] localStringsSearchWords = localString.Split(new char[] { splitter });
                        string[] otherStringSearchWords = otherString.Split(new char[] { splitter });
                        foreach (string localStringsSearchWord in localStringsSearchWords)
                        {
                            foreach (string otherStringsSearchWord in otherStringSearchWords)
                            {
                                if ((0 < otherStringsSearchWord.Length) && (otherStringsSearchWord == localStringsSearchWord))
                                {
                                    bool specWordFound = false;
                                    foreach (char spec in _splitters)
                                    {
                                        if (spec.ToString() == otherStringsSearchWord)
                                        {
                                            specWordFound = true;
                                            break;
                                        }
                                    }
                                    if (specWordFound) continue;

                                    isContained = true;
                                    break;
                                }
                            }
                        }
                    }
                    return isContained;
                }
            }

            /// <summary>
            /// Replaces the word's keys with one synthetic key ";text;ComplexString;" or
            /// ";text;LanguageNeutralString;". Its first character is the field delimiter, so field
            /// 1 is the text, which SmartResourceKeyGenerator reads for language-neutral
            /// declarations. The variable text starts as the raw text.
            /// </summary>
            private static void CreateDefaultResKeyForResourceWord(ResourceWord resourceWord, ResKeyClass resKeyClass, string actualString)
            {
                string resKeyClassString = ((ResKeyClass.Complex == resKeyClass) ? ";ComplexString;" : ";LanguageNeutralString;");
                ResourceKeyInfo resourceWordKey = new ResourceKeyInfo(";" + actualString + resKeyClassString,
                                                                    actualString);
                resourceWordKey._resKeyClass = resKeyClass;

                resourceWord._resourceWordKeys = new List<ResourceKeyInfo>();
                resourceWord._resourceWordKeys.Add(resourceWordKey);
            }

        }

        /// <summary>
        /// Loads the resource manager assembly by name, falling back to the loading helper, and
        /// binds ResourceFetcher, ResourceExtractor, FetchResources and the callback property by
        /// reflection. Any failure is reported and leaves _resourceManagerBasicLoaded false, so the
        /// next call tries again.
        /// </summary>
        private void LoadResourceManagerBasic()
        {
            if (this._resourceManagerBasicLoaded)
            {
                return;
            }

            const string nameOfResourceManagerBasic = "ResourceManagerBasic.dll";
            Assembly ResourceManagerAssembly = null;
            try
            {
                ResourceManagerAssembly = Assembly.Load(Path.ChangeExtension(nameOfResourceManagerBasic, null));
            }
            catch (FileNotFoundException)
            {
                try
                {
                    ResourceManagerAssembly = UIAutomationExtensions.LoadAssembly(nameOfResourceManagerBasic);
                }
                catch (FileNotFoundException)
                {
                    ProcessErrorMessages("Could not load " + nameOfResourceManagerBasic + ". The code won't be globalized" + "\r\n",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }

            if (null == ResourceManagerAssembly)
            {
                ProcessErrorMessages("Could not load " + nameOfResourceManagerBasic + ". The code won't be globalized" + "\r\n",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                _findResManType = ResourceManagerAssembly.GetType("ResourceManager.ResourceFetcher");
                _extractorResManType = ResourceManagerAssembly.GetType("ResourceManager.ResourceExtractor");

                _findResManObject = Activator.CreateInstance(_findResManType);

                _methodFetchResources = _findResManType.GetMethod("FetchResources");

                Type delegateT = ResourceManagerAssembly.GetType("ResourceManager.DelegateFetchResourcesCallback");
                // The callback is found by name among non-public static methods, so
                // FetchResourcesCallback must keep that name, its static modifier and a signature
                // that fits the fetcher's delegate type.
                MethodInfo miHandler = this.GetType().GetMethod("FetchResourcesCallback", BindingFlags.NonPublic | BindingFlags.Static);
                Delegate d = Delegate.CreateDelegate(delegateT, miHandler);
                PropertyInfo delegateInfo = _findResManType.GetProperty("FetchResourcesCallback");
                delegateInfo.SetValue(_findResManObject, d, null);
            }
            catch (FileNotFoundException)
            {
                ProcessErrorMessages("Could not load " + nameOfResourceManagerBasic + ". The code won't be globalized" + "\r\n",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            this._resourceManagerBasicLoaded = true;
            return;
        }

        /// <summary>
        /// Receives batches of found keys from the fetcher. Keys whose first character is the
        /// delimiter have their text at index 1. During a database build each key is inserted once
        /// into the sorted _resourceKeysList; otherwise it is matched against every globalization
        /// entry. Returns false for every batch.
        /// </summary>
        private static bool FetchResourcesCallback(ArrayList foundResKeys)
        {
            for (int i = 0; i < foundResKeys.Count; i++)
            {
                // When pseudo-localization is on, only keys whose text starts with a bracketed
                // hash pass, as in ";[ABCDE][Open];...", where '[' is at 1 and ']' at 7.
                string resKey = foundResKeys[i] as string;

                // PL check
                if (_codeGeneratorOptions.PlocStyle != PlocStyles.None &&
                    !((resKey[1] == '[') && (8 <= resKey.Length) && (resKey[7] == ']')))
                {
                    continue;
                }

                // Managed format strings use "{0}", "{1}" and so on; they become "%s" so they
                // match the placeholders used everywhere else.
                if (resKey.Contains("ManagedString"))
                {
                    for (int ctr = 0; ctr < MAX_PERCNET_NUMBER; ++ctr)
                    {
                        string resKeyNew = resKey.Replace("{" + ctr + "}", "%s");
                        if (resKeyNew == resKey)
                        {
                            break;
                        }
                        resKey = resKeyNew;
                    }
                }

                if (null != resKey)
                {
                    if (_isBuildingDatabase)
                    {
                        int searchResult = _resourceKeysList.BinarySearch(resKey);
                        if (searchResult < 0)
                        {
                            _resourceKeysList.Insert(~searchResult, resKey);
                        }
                    }
                    else
                    {
                        CodeGlobalizer.UpdateResourceKeysInfoInGlobalizationTable(resKey);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the requested search steps in order: loaded modules, local database, directories,
        /// then complex-string matching if anything is still unglobalized. Keys reach the table
        /// through FetchResourcesCallback during each fetch call. _allModules and _resourceKeysList
        /// are cleared first, so results never mix with an earlier run.
        /// </summary>
        private void FindResourceKeys(string searchDirectory, SearchStrategies searchStrategy, ResourceTypes resourceTypes)
        {
            List<string> notFoundStrings = null;

            _environmentVariables = Environment.GetEnvironmentVariables();

            LoadResourceManagerBasic();
            this.EnableFetchResources(true);

            _allModules.Clear();
            _resourceKeysList.Clear();

            // The search type mask is the requested resource types plus one extra flag passed to
            // every fetch call.
            uint fetchResourcesSearchTypes = (uint)resourceTypes;
            fetchResourcesSearchTypes += (0x00400000); // App compat fix

            // search in loaded modules
            if (0 != ((int)searchStrategy & (int)SearchStrategies.InLoadedModules))
            {
                SetStatusBarText(this._globalizationStatusStrip, "Searching in Modules ...");

                // Builds the sorted module list from the entries' resource file names.
                UpdateListOfLoadedModules();

                List<ProcessNameStringInfo> processNameStringInfoList = new List<ProcessNameStringInfo>();
                if (_allModules.Count == 0)
                {
                    ProcessErrorMessages("Search in modules was requested, however, the list of loaded modules is empty",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                }
                // Index i of this list matches index i of the sorted _allModules, so a
                // BinarySearch result can address it directly.
                for (int i = 0; i < _allModules.Count; i++)
                {
                    processNameStringInfoList.Add(new ProcessNameStringInfo(_allModules[i] as string, ""));
                }

                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    if(null != resourceStringInfo._resourceFileNames)
                    {
                        foreach (string originalQueryResourceFileName in resourceStringInfo._resourceFileNames)
                        {
                            int foundIndex;
                            // Names are lower-cased because _allModules holds lower-case names.
                            if (0 <= (foundIndex = _allModules.BinarySearch(originalQueryResourceFileName.ToLower(CultureInfo.CurrentCulture))))
                            {
                                processNameStringInfoList[foundIndex]._searchString += resourceStringInfo._Phrases[0]._actualString
                                                                    + ",";
                                // The original spelling of the file name is kept for File.Exists
                                // and the fetch call.
                                processNameStringInfoList[foundIndex]._moduleName = originalQueryResourceFileName;
                            }
                        }
                    }
                }

                foreach (ProcessNameStringInfo processNameStringInfo in processNameStringInfoList)
                {
                    // Only modules that at least one entry expects strings from are searched.
                    if (1 < processNameStringInfo._searchString.Length)
                    {
                        processNameStringInfo._searchString = processNameStringInfo._searchString.TrimEnd(new char[] {',', '{'});
                        processNameStringInfo._searchString = "";
                        if (File.Exists(processNameStringInfo._moduleName))
                        {
                            try
                            {
                                _methodFetchResources.Invoke(this._findResManObject,
                                        new object[] { processNameStringInfo._moduleName,
                                                        fetchResourcesSearchTypes,
                                                        processNameStringInfo._searchString,
                                                        null,
                                                        this._searchDirectoryTextBox,
                                                        null
                                                     }
                                       );
                            }
                            catch (TargetInvocationException e)
                            {
                                ProcessErrorMessages("Unexpected failure while searching in modules\r\n\r\nDetails: " + e.ToString(),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                            }
                            // Yields the rest of the time slice between module searches.
                            Thread.Sleep(1);
                        }
                    }
                }
            }

            // search in local database
            if (_useResourceKeyDatabase && (0 != ((int)searchStrategy & (int)SearchStrategies.InLocalDatabase)))
            {
                SetStatusBarText(this._globalizationStatusStrip, "Waiting for Local Database to be loaded ...");

                // Blocks without a timeout until the database is loaded.
                _resourceKeyDatabaseLoaded.WaitOne();

                SetStatusBarText(this._globalizationStatusStrip, "Searching in Local Database ...");

                // A no-op when modules were already listed in the module step; otherwise it fills
                // the list for ComposeResourceKeyInfo.
                UpdateListOfLoadedModules();
                UpdateResourceKeysInfoInGlobalizationTableFromDatabase();
            }

            notFoundStrings = GetNotFoundStrings();

            bool searchInDirectoryEnabled = !(0 == ((int)searchStrategy & (int)SearchStrategies.InDirectory));
            if (false == searchInDirectoryEnabled &&
                (0 < notFoundStrings.Count) &&
                (null != searchDirectory) && (0 < searchDirectory.Length))
            {
                string stringsNotFound = " The following strings have not been globalized:\r\n\r\n";

                for (int i = 0; i < notFoundStrings.Count; i++)
                {
                    stringsNotFound += "\t" + notFoundStrings[i] + "\r\n";

                    if (i == 10)
                    {
                        stringsNotFound += "and more ...\r\n";
                        break;
                    }
                }
                stringsNotFound += "\r\nDo you want to search in \"" + searchDirectory + "\"?";
            }

            if (searchInDirectoryEnabled && null != searchDirectory)
            {
                SetStatusBarText(this._globalizationStatusStrip, "Searching in Directory ...");

                string wordsToFind = "{";

                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    wordsToFind += resourceStringInfo._Phrases[0] + "},{";
                }
                if (1 < wordsToFind.Length)
                {
                    wordsToFind = wordsToFind.TrimEnd(new char[] {',', '{'});
                    wordsToFind = "";

                    // Several directories may be given, separated by ';'; each is searched in turn
                    // and a failure in one is reported without stopping the others.
                    string[] toRemote = searchDirectory.Split(new char[]{';'});
                    foreach (string dir in toRemote)
                    {
                        try
                        {
                            _methodFetchResources.Invoke(this._findResManObject,
                                    new object[] { dir,
                                                    fetchResourcesSearchTypes,
                                                    wordsToFind,
                                                    _allModules,
                                                    this._searchDirectoryTextBox,
                                                    null
                                                 }
                                   );
                        }
                        catch (TargetInvocationException e)
                        {
                            ProcessErrorMessages("Unexpected failure while searching in directory\r\n\r\nDetails: " + e.ToString(),
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                }
            }

            // Counted again after all searches; complex matching runs only if something is still
            // missing.
            notFoundStrings = GetNotFoundStrings();
            if (0 < notFoundStrings.Count)
            {
                GlobalizeComplexStrings();
            }
        }

        /// <summary>
        /// Second-chance matching using every key collected so far, skipped for the script formats.
        /// First each key is applied to every entry that still has unglobalized words, allowing
        /// composite matches. Outside Classic mode, keys whose text occurs inside a childless base
        /// string then produce an extra phrase with the key texts as children, and the phrases of
        /// each entry are ranked by globalization factor and pruned.
        /// </summary>
        private void GlobalizeComplexStrings()
		{
            if ((_codeFormat == CodeFormat.VBScriptMsaaPlayback) ||
                (_codeFormat == CodeFormat.PerlScriptMsaaPlayback) ||
                (_codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                )
            {
                return;
            }
            SetStatusBarText(this._globalizationStatusStrip, "Globalizing Complex Strings ...");

            // Removes duplicates and leaves the list sorted.
            _resourceKeysList = RemoveDuplicates(_resourceKeysList);
            if (_resourceKeysList.Count == 0)
            {
                ProcessErrorMessages("No resource strings found during the previuos searches,\r\n so the search for Complex Strings won’t be perfromed", 
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            bool foundAll = false;
            foreach (string resKey in _resourceKeysList)
            {
                // Reset for each key; stays true only if, after applying this key, no entry that
                // was tried still has unglobalized words.
                foundAll = true;
                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    List<int> indexes = resourceStringInfo.GetNonGlobalizedIndexes(0, true);
                    if (0 < indexes.Count)
                    {
                        // A false return means the key was null or made only of placeholders, so
                        // the other entries are not tried with it.
                        if (!CodeGlobalizer.AddResourceKeyToResourceStringInfo(resKey, resourceStringInfo, true))
                        {
                            foundAll = false;
                            break;
                        }

                        indexes = resourceStringInfo.GetNonGlobalizedIndexes(0, true);
                        if (0 < indexes.Count)
                        {
                            foundAll = false;
                        }
                    }
                }
                // In Classic mode the first key that leaves nothing unglobalized ends the loop.
                if (foundAll && (PlocStyles.Classic == CodeGlobalizer._codeGeneratorOptions.PlocStyle))
                {
                    break;
                }
            }

            if ((PlocStyles.Classic != CodeGlobalizer._codeGeneratorOptions.PlocStyle) && !foundAll)
            {
                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    List<int> indexes = resourceStringInfo.GetNonGlobalizedIndexes(0, true);
                    // Only childless bases are cut into pieces; phrases with children were handled
                    // by the first pass.
                    if (0 < indexes.Count && 0 == resourceStringInfo._Phrases[0]._childComponents.Count)
                    {
                        string baseString = resourceStringInfo._Phrases[0]._baseResourseWord._internalString;

                        int index = 0;
                        int position;
                        List<ResourceWord> resourceWords = new List<ResourceWord>();
                        foreach (string resKey in _resourceKeysList)
                        {
                            // Field 1 of a key is its text; each occurrence in the base becomes a
                            // numbered placeholder "%N" and a hashed word carrying this key.
                            // Example: base "Open report file" with keys for "file" then "Open"
                            // gives "%1 report %0" and words [file, Open].
                            string resKeyValue = resKey.Split(new char[] { resKey[0] })[1];
                            while (-1 != (position = baseString.IndexOf(resKeyValue, StringComparison.Ordinal)))
                            {
                                ResourceWord resourceWord = new ResourceWord(baseString.Substring(position, resKeyValue.Length),
                                                                             ResKeyClass.Simple, CreateUniqueHasCode());
                                resourceWord._resourceWordKeys = new List<ResourceKeyInfo>();

                                ResourceKeyInfo resKeyInfo = ComposeResourceKeyInfo(resourceStringInfo, resKey);
                                resourceWord._resourceWordKeys.Add(resKeyInfo);

                                resourceWords.Add(resourceWord);
                                
                                baseString = baseString.Remove(position, resKeyValue.Length);
                                baseString = baseString.Insert(position, "%" + index.ToString(CultureInfo.InvariantCulture));
                                index++;
                            }
                        }

                        if (0 < resourceWords.Count)
                        {
                            int resourceWordIndex = 0;
                            List<ResourceWord> matchedArray_copy = new List<ResourceWord>(resourceWords);

                            // Each "%N" met from left to right becomes "%s", and slot N of
                            // matchedArray_copy receives the word at the current step. For the
                            // example, slot 1 gets "file" and slot 0 gets "Open", leaving [Open,
                            // file] and base "%s report %s". A '%' followed by a non-digit throws
                            // FormatException, which is ignored.
                            for (int i = 0; i < baseString.Length - 1; i++)
                            {
                                if ('%' == baseString[i])
                                {
                                    try
                                    {
                                        int num = Convert.ToInt32(baseString.Substring(i + 1, 1), CultureInfo.InvariantCulture);
                                        baseString = baseString.Remove(i + 1, 1);
                                        baseString = baseString.Insert(i + 1, "s");
                                        matchedArray_copy[num] = resourceWords[resourceWordIndex];

                                        if (++resourceWordIndex == resourceWords.Count)
                                        {
                                            break;
                                        }
                                    }
                                    catch (FormatException)
                                    {
                                    }
                                }
                            }

                            // The constructor's own extraction finds placeholders but no children
                            // and returns early; the explicit call below, after the children are
                            // added, splits "report" into its own child, giving base "%s %s %s"
                            // with [Open, report, file].
                            Phrase phrase = new Phrase(baseString, true, true, false);
                            phrase._baseResourseWord._resKeyClass = ResKeyClass.Complex;
                            // The actual string is the original base text, so the new phrase
                            // refers to the same runtime text.
                            phrase._actualString = resourceStringInfo._Phrases[0]._baseResourseWord._internalString;
                            foreach (ResourceWord resourceWord in matchedArray_copy)
                            {
                                phrase._childComponents.Add(resourceWord);
                            }
                            phrase.ExtractLanguageNeutralStringsFromBase();
                            resourceStringInfo._Phrases.Add(phrase);
                        }
                    }
                }

                // Orders each entry's phrases by globalization factor, highest first, with an
                // insertion-style swap loop, tracking the highest factor. If none has any key,
                // only a copy of the original first phrase remains; if some phrase is fully
                // globalized, only such phrases remain; otherwise phrases with no key at all are
                // dropped. Example: factors [0.5, 1.0, 0] sort to [1.0, 0.5, 0] and keep only the
                // first.
                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    if (1 < resourceStringInfo._Phrases.Count)
                    {
                        // Copied before sorting, so the untouched original can be restored when
                        // nothing was matched.
                        Phrase placeholderPhrase = new Phrase(resourceStringInfo._Phrases[0]);

                        double maxGlobalizationFactor = 0;
                        for (int i = 0; i < resourceStringInfo._Phrases.Count; i++)
                        {
                            for (int j = i; 0 < j; j--)
                            {
                                double factor1 = resourceStringInfo.GetGlobalizationFactor(j - 1);
                                double factor2 = resourceStringInfo.GetGlobalizationFactor(j);

                                if (maxGlobalizationFactor < factor1)
                                {
                                    maxGlobalizationFactor = factor1;
                                }
                                if (maxGlobalizationFactor < factor2)
                                {
                                    maxGlobalizationFactor = factor2;
                                }

                                if (factor1 < factor2)
                                {
                                    Phrase tmpPhrase = new Phrase(resourceStringInfo._Phrases[j - 1]);
                                    resourceStringInfo._Phrases[j - 1] = resourceStringInfo._Phrases[j];
                                    resourceStringInfo._Phrases[j] = tmpPhrase;
                                }
                            }
                        }


                        if (0 == maxGlobalizationFactor)
                        {
                            resourceStringInfo._Phrases.Clear();
                            resourceStringInfo._Phrases.Add(placeholderPhrase);
                        }
                        else if (1 == maxGlobalizationFactor)
                        {
                            for (int i = 0; i < resourceStringInfo._Phrases.Count; i++)
                            {
                                if (1.0 != resourceStringInfo.GetGlobalizationFactor(i))
                                {
                                    resourceStringInfo._Phrases.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < resourceStringInfo._Phrases.Count; i++)
                            {
                                if (0 == resourceStringInfo.GetGlobalizationFactor(i))
                                {
                                    resourceStringInfo._Phrases.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expands a stored database key back into full form. Stored keys read delimiter, name
        /// index, type code, file index, then the rest of the key. Example: ";12;g;3;..." becomes
        /// ";Open;ManagedString;initialDir\sub\a.dll;...", where 12 and 3 are positions in the
        /// names and files tables. When a name is given, its position must equal the stored index.
        /// </summary>
        private static string ReconstructResKeyFromLocalDatabase(int index, string name)
        {
            string resourceKey = (string)_resourceKeyDatabase.ResourceKeys[index];

            char dif = resourceKey[0];
            int endOfIndexOrder = 0;
            // Finds the fourth delimiter counting the one at index 0, which ends the three indexed
            // fields.
            for (int i = 0; i < 3 && endOfIndexOrder < resourceKey.Length; i++)
            {
                endOfIndexOrder = resourceKey.IndexOf(dif, endOfIndexOrder + 1);
            }
            string indexOrder = resourceKey.Substring(0, endOfIndexOrder);
            resourceKey = resourceKey.Remove(0, endOfIndexOrder);

            // strings[0] is empty, [1] the name index, [2] the type code and [3] the file index.
            string[] strings = indexOrder.Split(new char[] { dif });

            if (null != name)
            {
                if (_resourceKeyDatabase.NamesTable.IndexOfKey(name).ToString(CultureInfo.CurrentCulture) != strings[1])
                {
                    throw new ArgumentException("Index in ResourceKeys doesn't match the index in the Names table");
                }
            }
            else
            {
                name = (string)_resourceKeyDatabase.NamesTable.GetKey(Convert.ToInt32(strings[1], CultureInfo.CurrentCulture));
            }

            int resFileTableIndex = Convert.ToInt32(strings[3], CultureInfo.CurrentCulture);
            string resourceFilePath = (string)_resourceKeyDatabase.FilesTable.GetKey(resFileTableIndex);

            // Stored file paths are relative to the database's initial directory, which is put
            // back with exactly one separator between.
            string initialDirectory = _resourceKeyDatabase.InitialDirectory;
            if (!initialDirectory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                initialDirectory += Path.DirectorySeparatorChar;
            }
            resourceFilePath = resourceFilePath.Insert(0, initialDirectory);

            string resourceKeyType = "Unknown";
            for (int i = 0; i < _resourceTypesTable.Length; i++)
            {
                if (_resourceTypesTable[i][1] == strings[2])
                {
                    resourceKeyType = _resourceTypesTable[i][0];
                    break;
                }
            }

            resourceKey = resourceKey.Insert(0, dif + name + dif + resourceKeyType + dif + resourceFilePath);
            return resourceKey;
        }

        /// <summary>
        /// Collects the distinct, non-empty texts of the first phrase of every entry that still
        /// lack a key; for the base word the placeholders are removed first. Used for the warning
        /// comment in the generated code and returned to callers.
        /// </summary>
        private static List<string> GetNotFoundStrings()
        {
            List<string> stringList = new List<string>();

            foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
            {
                List<int> indexes = resourceStringInfo.GetNonGlobalizedIndexes(0, true);

                foreach (int i in indexes)
                {
                    string str = null;

                    if (0 == i)
                    {
                        str = resourceStringInfo._Phrases[0]._baseResourseWord._internalString;
                        str = str.Replace("%s", "");
                    }
                    else
                    {
                        str = ((ResourceWord)resourceStringInfo._Phrases[0]._childComponents[i - 1])._internalString;
                    }

                    if ((0 < str.Length) && (!stringList.Contains(str)))
                    {
                        stringList.Add(str);
                    }
                }
            }
            return stringList;
        }

        /// <summary>
        /// Walks every name in the database and checks each stored key against the whole table, in
        /// the same way fetched keys are handled.
        /// </summary>
        private static void UpdateResourceKeysInfoInGlobalizationTableFromDatabase()
        {
            if ((null != _resourceKeyDatabase) && (null != _resourceKeyDatabase.NamesTable))
            {
                foreach (string name in _resourceKeyDatabase.NamesTable.Keys)
                {
                    List<int> list = (List<int>)_resourceKeyDatabase.NamesTable[name];
                    if (null != list)
                    {
                        foreach (int index in list)
                        {
                            string resKey = CodeGlobalizer.ReconstructResKeyFromLocalDatabase(index, name);
                            UpdateResourceKeysInfoInGlobalizationTable(resKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills _allModules once from all entries' resource file names, lower-cased, sorted and
        /// without duplicates; a non-empty list is left as it is.
        /// </summary>
        private static void UpdateListOfLoadedModules()
        {
            if (0 < _allModules.Count)
            {
                return;
            }

            foreach (CodeGlobalizer.ResourceStringInfo stringInfo in _globalizationTable)
            {
                if (null != stringInfo._resourceFileNames)
                {
                    foreach (string resourceFileName in stringInfo._resourceFileNames)
                    {
                        _allModules.Add(resourceFileName.ToLower(CultureInfo.CurrentCulture));
                    }
                }
            }
            _allModules = RemoveDuplicates(_allModules);
        }

        /// <summary>
        /// Relies on _allModules being sorted and on moduleName already being lower-cased.
        /// </summary>
        private static bool IsLoadedModule(string moduleName)
        {
            return (_allModules.BinarySearch(moduleName) > -1);
        }

        /// <summary>
        /// Matches one key against one entry. Returns false only for a null key or one whose text
        /// is just placeholders; every other outcome returns true, whether or not anything matched.
        /// Outside Classic mode the key text is wrapped in the fixed hash so it parses like the
        /// recorded strings. When globalizeChildren is false, the key must first pass
        /// Phrase.Contains, and is then remembered for GlobalizeComplexStrings.
        /// </summary>
        private static bool AddResourceKeyToResourceStringInfo(string resKey, ResourceStringInfo resStringInfo, bool globalizeChildren)
        {
            if (null == resKey)
            {
                return false;
            }

            string resKeyValue = resKey.Split(new char[] { resKey[0] })[1];
            if (ResourceWord.RemoveJokersFromString(resKeyValue).Length == 0)
            {
                return false;
            }

            if (CodeGlobalizer._codeGeneratorOptions.PlocStyle != PlocStyles.Classic)
            {
                if (CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.NoStringBrackets)
                {
                    resKeyValue = UpdateNonGlobalizedStringForNonConventionalPLoc(resKeyValue); 
                }
                // NoStringBrackets texts first have their inner hash brackets replaced with '^' so
                // the wrapper is the only token.
                resKeyValue = "[" + CreateUniqueHasCode() + "][" + resKeyValue + "]";
            }

            // Text without any token cannot match a pseudo-localized phrase, so there is nothing
            // to do.
            int indexOfHashStart = -1;
            if (-1 == (indexOfHashStart = resKeyValue.IndexOf("][", StringComparison.Ordinal)))
            {
                return true;
            }

            Phrase phraseToSearch = new Phrase(resKeyValue);
            // When parsing did not yield a hashed base, the hash and text are cut out directly.
            // For "[ABCDE][Open]" the hash is "ABCDE" and the text "Open", dropping the final ']'.
            if (null == phraseToSearch._baseResourseWord._hash)
            {
                phraseToSearch._baseResourseWord = new ResourceWord(resKeyValue.Substring(indexOfHashStart + 2,
                                                                                            resKeyValue.Length - indexOfHashStart - 3),
                                                                    ResKeyClass.Simple,
                                                                    resKeyValue.Substring(1, indexOfHashStart - 1));
            }

            if (!globalizeChildren)
            {
                if (resStringInfo._Phrases[0].Contains(phraseToSearch._baseResourseWord))
                {
                    // add resKey only if something was found in the file. 
                    // Strings that appear in many files may get errorneously globalized otherwise
                    int searchResult = _resourceKeysList.BinarySearch(resKey);
                    // Kept sorted so later BinarySearch calls in this list stay valid.
                    if (searchResult < 0)
                    {
                        _resourceKeysList.Insert(~searchResult, resKey);
                    }
                }
                else
                {
                    // not found in one phrase - no reason to look in the alternatives
                    return true;
                }
            }

            List<string> lnsStrings;
            for (int j = 0; j < resStringInfo._Phrases.Count; j++)
            {
                // Compared against the parse snapshot, with accelerator and line-break adjustment
                // when the entry has a screen type.
                bool isQueryPhraseEqualToResourcePhrase = 
                    resStringInfo._Phrases[j]._baseResourseWordOriginal.Compare(phraseToSearch._baseResourseWord,
                                                                                null != resStringInfo._screenIdType,
                                                                                out lnsStrings);

                // A match on a Complex base that never got children: the phrase is rebuilt from
                // the key text, which supplies the structure.
                if (isQueryPhraseEqualToResourcePhrase && 
                    (ResKeyClass.Complex == resStringInfo._Phrases[j]._baseResourseWord._resKeyClass) && 
                    ((null == resStringInfo._Phrases[j]._childComponents) || (0 == resStringInfo._Phrases[j]._childComponents.Count)))
                {
                    resStringInfo._Phrases[j] = new Phrase(resKeyValue);
                }

                // No direct match, but the key text fits as a pattern with placeholders. If the
                // entry still has unglobalized words, the phrase takes its base from the key text
                // while keeping its snapshot, original string and the same children list, and
                // becomes Complex. Without globalizeChildren the replacement pieces are added as
                // language-neutral children, hashed outside Classic mode.
                if(!isQueryPhraseEqualToResourcePhrase && (null != lnsStrings) && (0 < lnsStrings.Count))
                {
                    bool isPresent = false;
                    foreach (string lnsString in lnsStrings)
                    {
                        if (lnsString.Length > 0)
                        {
                            isPresent = true;
                            break;
                        }
                    }
                    if (isPresent)
                    {
                        int index = resStringInfo.GetNonGlobalizedIndexes(0, false).Count;
                        if (0 != index)
                        {
                            Phrase phrase = new Phrase(resKeyValue);
                            phrase._baseResourseWordOriginal = resStringInfo._Phrases[j]._baseResourseWordOriginal;
                            phrase._actualString = resStringInfo._Phrases[j]._actualString;
                            phrase._childComponents = resStringInfo._Phrases[j]._childComponents;
                            resStringInfo._Phrases[j] = phrase;
                            resStringInfo._Phrases[j]._baseResourseWord._resKeyClass = ResKeyClass.Complex;

                            if (!globalizeChildren)
                            {
                                foreach (string lnsString in lnsStrings)
                                {
                                    string hash = null;
                                    if (PlocStyles.Classic != CodeGlobalizer._codeGeneratorOptions.PlocStyle)
                                    {
                                        //in plocized mode, even LNS word need hash to make sure it doesn't picks up wrong one
                                        hash = CreateUniqueHasCode();
                                    }
                                    resStringInfo._Phrases[j]._childComponents.Add(new ResourceWord(lnsString, ResKeyClass.LanguageNeutral, hash));
                                }
                            }

                            isQueryPhraseEqualToResourcePhrase = true;
                        }
                    }
                }

                // The base word of the phrase gets this key, composed with the target process path
                // rules; duplicates by actual key are ignored.
                if (isQueryPhraseEqualToResourcePhrase)
                {
                    ResourceKeyInfo resKeyInfo = ComposeResourceKeyInfo(resStringInfo, resKey);
                    AddResourceKeyToResourceWord(resStringInfo._Phrases[j]._baseResourseWord, resKeyInfo);
                }

                // True whenever the entry has a screen type; it turns on the accelerator and
                // line-break adjustment when children are compared.
                bool isWinFormsClass = null != resStringInfo._screenIdType;

                for (int i = 0; i < resStringInfo._Phrases[j]._childComponents.Count; i++)
                {
                    if (typeof(ResourceWord) == resStringInfo._Phrases[j]._childComponents[i].GetType())
                    {
                        ResourceWord resourceWord = (ResourceWord)resStringInfo._Phrases[j]._childComponents[i];
                        // Each child matching the key text gets the key and is marked Simple, even
                        // when the base did not match.
                        if (resourceWord.Compare(phraseToSearch._baseResourseWord, isWinFormsClass))
                        {
                            ResourceKeyInfo resKeyInfo = ComposeResourceKeyInfo(resStringInfo, resKey);
                            AddResourceKeyToResourceWord(resourceWord, resKeyInfo);
                            resourceWord._resKeyClass = ResKeyClass.Simple;
                            resStringInfo._Phrases[j]._childComponents[i] = resourceWord;
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Applies one key to every entry and stops at the first false return, which only comes
        /// from a null or placeholder-only key.
        /// </summary>
        private static bool UpdateResourceKeysInfoInGlobalizationTable(string resKey)
        {
            bool isSuccessfull = true;
            foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
            {
                if (!AddResourceKeyToResourceStringInfo(resKey, resourceStringInfo, false))
                {
                    return false;
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Turns real CR and LF characters into the two-character escapes "\r" and "\n", so "a",
        /// CR, LF, "b" becomes a\r\nb as plain text. The inserted text has no line breaks, so each
        /// loop ends.
        /// </summary>
        private static string ReplaceRN(string originalString)
        {
            string finalString = originalString;
            foreach (char theChar in new char[] { '\r', '\n' })
            {
                int position;
                while (-1 != (position = finalString.IndexOf(theChar)))
                {
                    finalString = finalString.Remove(position, 1);
                    if ('\r' == theChar)
                    {
                        finalString = finalString.Insert(position, "\\r");
                    }
                    else if ('\n' == theChar)
                    {
                        finalString = finalString.Insert(position, "\\n");
                    }
                }
            }

            return finalString;
        }

        /// <summary>
        /// Adds the key unless a key with the same actual key string is already on the word.
        /// </summary>
        private static void AddResourceKeyToResourceWord(ResourceWord resourceWord, ResourceKeyInfo resKeyInfo)
        {
            if (null == resourceWord._resourceWordKeys)
            {
                resourceWord._resourceWordKeys = new List<ResourceKeyInfo>();
            }
            bool isAlreadyContained = false;
            foreach (ResourceKeyInfo resKeyInfoStored in resourceWord._resourceWordKeys)
            {
                if(resKeyInfoStored._actualKey == resKeyInfo._actualKey)
                {
                    isAlreadyContained = true;
                    break;
                }
            }
            if (!isAlreadyContained)
            {
                resourceWord._resourceWordKeys.Add(resKeyInfo);
            }

        }

        /// <summary>
        /// Builds the key stored for generated code from a raw fetched key. The file path (field 3)
        /// is made portable: either a matching environment variable prefix replaces part of it, or
        /// it is rewritten relative to the target's main module and tagged with the process name in
        /// an "RKB1[...]" prefix. The text field is turned into plain text, which also becomes the
        /// variable's readable text.
        /// </summary>
        private static ResourceKeyInfo ComposeResourceKeyInfo(ResourceStringInfo resStringInfo, string resKey)
        {
            if(null == resKey)
            {
                return null;
            }
            string resKeyValue = resKey;
            string resourceFilePath = resKey.Split(new char[] { resKey[0] })[3].ToLower(CultureInfo.CurrentCulture);

            bool isEnvPathComposed = false;
            string envVarName = string.Empty;
            string envValue = string.Empty;
            int pathFragmentLength = 0;

            // Picks the longest environment variable value, over 3 characters, that starts the
            // lower-cased path. Example: with values "c:\windows" and "c:\windows\system32", the
            // path "c:\windows\system32\x.dll" uses the second, giving "%NAME%\x.dll" for that
            // variable's name.
            if (_codeGeneratorOptions.UseEnvironmentalVariables)
            {
                foreach (DictionaryEntry envVariable in _environmentVariables)
                {
                    string currEnvValue = ((string)envVariable.Value).ToLower(CultureInfo.CurrentCulture);
                    if (resourceFilePath.StartsWith(currEnvValue, StringComparison.Ordinal) && (3 < currEnvValue.Length))
                    {
                        if (currEnvValue.Length > pathFragmentLength)
                        {
                            envVarName = envVariable.Key.ToString();
                            envValue = currEnvValue;
                            pathFragmentLength = currEnvValue.Length;
                            isEnvPathComposed = true;
                        }
                    }
                }

                if (isEnvPathComposed)
                {
                    resourceFilePath = resourceFilePath.Replace(envValue, "%" + envVarName + "%");
                    resKeyValue = resKeyValue.Replace(resKey[0] + resKey.Split(new char[] { resKey[0] })[3] + resKey[0],
                                                        resKey[0] + resourceFilePath + resKey[0]);
                    // Environment-based keys carry an empty process name in the prefix, and the
                    // relative-path branch is skipped.
                    resKeyValue = resKeyValue.Insert(0, "RKB1[]");
                    isEnvPathComposed = true;
                }
            }

            // Runs only with a target process name longer than one character and a main module
            // path, which is treated as a directory: a separator is appended when missing.
            if (!isEnvPathComposed &&
                (null != resStringInfo._targetProcessName) && (null != resStringInfo._targetProcessMainModulePath) &&
                (1 < resStringInfo._targetProcessName.Length))
            {
                string mainModulePath = resStringInfo._targetProcessMainModulePath.ToLower(CultureInfo.CurrentCulture);
                bool isLoadedModule = IsLoadedModule(resourceFilePath);

                if (!mainModulePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    mainModulePath += Path.DirectorySeparatorChar;
                }
                int startIndex;
                // Length of the common prefix of the two paths; the rest of the main module path
                // decides how many levels to climb.
                for (startIndex = 0; startIndex < mainModulePath.Length && startIndex < resourceFilePath.Length; startIndex++)
                {
                    if (mainModulePath[startIndex] != resourceFilePath[startIndex])
                    {
                        break;
                    }
                }

                resourceFilePath = resourceFilePath.Substring(startIndex);
                mainModulePath = mainModulePath.Substring(startIndex);

                if (0 != startIndex)
                {
                    // Counts separators in the remaining module path. Example: module dir
                    // "c:\app\bin\" and file "c:\app\res\x.dll" leave "bin\" and "res\x.dll", one
                    // level, giving "..\res\x.dll". A file in the module's own directory leaves
                    // nothing and gets ".\x.dll". Without a common prefix the path stays absolute.
                    int levelsDeep = -1;
                    for (startIndex = 0;
                         startIndex < mainModulePath.Length && startIndex != -1;
                         levelsDeep++, startIndex = mainModulePath.IndexOf(Path.DirectorySeparatorChar.ToString(), startIndex + 1, StringComparison.Ordinal))
                    {
                    }

                    if (levelsDeep < 1 && mainModulePath.Length == 0)
                    {
                        resourceFilePath = resourceFilePath.Insert(0, "." + Path.DirectorySeparatorChar);
                    }
                    else
                    {
                        while (0 < levelsDeep)
                        {
                            resourceFilePath = resourceFilePath.Insert(0, ".." + Path.DirectorySeparatorChar);
                            levelsDeep--;
                        }
                    }
                }

                // Files among the loaded modules are marked with a leading "$", which
                // SortResourceKeys rewards.
                if (isLoadedModule)
                {
                    resourceFilePath = resourceFilePath.Insert(0, "$");
                }
                resKeyValue = resKeyValue.Replace(resKey[0] + resKey.Split(new char[] { resKey[0] })[3] + resKey[0],
                                                    resKey[0] + resourceFilePath + resKey[0]);
                resKeyValue = resKeyValue.Insert(0, "RKB1[" + resStringInfo._targetProcessName + "]");
            }

            // The text field is escaped, freed of pseudo-loc decoration and has double quotes
            // turned into single quotes so it fits into generated string literals.
            string resourceString = resKey.Split(new char[] { resKey[0] })[1];
            string enuResourceString = ReplaceRN(resourceString);
            enuResourceString = ConvertPseudoLocStringToEnu(enuResourceString);
            enuResourceString = enuResourceString.Replace("\"", "'");

            resKeyValue = resKeyValue.Replace(resKey[0] + resourceString + resKey[0], resKey[0] + enuResourceString + resKey[0]);

            ResourceKeyInfo resKeyInfo = new ResourceKeyInfo(resKeyValue, enuResourceString);

            return resKeyInfo;
        }
        
        /// <summary>
        /// Produces the resource key declaration block. Every phrase first gets keys on all its
        /// words; all keys are gathered, their readable texts become prefixed variable names, and
        /// clashing names get numeric suffixes. SmartResourceKeyGenerator then writes the
        /// declarations, a comment lists strings left unglobalized, and all of it sits in a
        /// "Resource Keys" region.
        /// </summary>
        private string GenerateResKeyCode()
        {
            SetStatusBarText(this._globalizationStatusStrip, "Generating ResourceKeys code ... ");

            _allResourceKeysInTheCode.Clear();
            for (int globalizationTableIndex = 0; globalizationTableIndex < _globalizationTable.Count; globalizationTableIndex++)
            {
                for (int phraseIndex = 0; phraseIndex < _globalizationTable[globalizationTableIndex]._Phrases.Count; phraseIndex++)
                {
                    // Must run before the gathering below, since it creates the default and
                    // composite keys being gathered.
                    _globalizationTable[globalizationTableIndex]._Phrases[phraseIndex].UpdateResourceKeysForAllComponents();

                    for (int resourceWordIndex = 0;
                     resourceWordIndex < _globalizationTable[globalizationTableIndex]._Phrases[phraseIndex].ResourceWordCount;
                     resourceWordIndex++)
                    {
                        ResourceWord resourceWord = _globalizationTable[globalizationTableIndex]._Phrases[phraseIndex].GetResourceWordAt(resourceWordIndex);
                        if (null == resourceWord || null == resourceWord._resourceWordKeys)
                        {
                            continue;
                        }

                        foreach (ResourceKeyInfo resKeyInfo in resourceWord._resourceWordKeys)
                        {
                            _allResourceKeysInTheCode.Add(resKeyInfo);

                            if (null != resKeyInfo._resKeyVariableForComposite)
                            {
                                // An extra Simple entry carrying the raw composite name, so that
                                // name takes part in the clash numbering; no word refers to this
                                // object.
                                _allResourceKeysInTheCode.Add(new ResourceKeyInfo(resKeyInfo._actualKey, resKeyInfo._resKeyVariableForComposite));
                            }
                        }
                    }
                }
            }

            // Key objects are shared with the words, so the names assigned here appear wherever
            // the words are used. Examples: "Save" as language-neutral becomes "langNeutralSave",
            // a simple "Open file" becomes "resKeyOpenfile".
            foreach(ResourceKeyInfo resKeyInfo in _allResourceKeysInTheCode)
            {
                string resKeyVarName = CodeGlobalizer.RemoveSyntaxInvalidCharactersAndSpaces(resKeyInfo._resKeyVariable);

                if (ResKeyClass.Simple == resKeyInfo._resKeyClass)
                {
                    resKeyInfo._resKeyVariable = _resourceKeyPrefix + resKeyVarName;
                }
                else if (ResKeyClass.LanguageNeutral == resKeyInfo._resKeyClass)
                {
                    resKeyInfo._resKeyVariable = _langNeutralKeyPrefix + resKeyVarName;
                }
                else if (ResKeyClass.Complex == (resKeyInfo._resKeyClass & ResKeyClass.Complex))
                {
                    // A Complex key with a composite name gets two names: the composite one for
                    // the ComplexResourceKeyNative declaration and a "resKey" one for the plain
                    // key string.
                    if (null != resKeyInfo._resKeyVariableForComposite)
                    {
                        resKeyInfo._resKeyVariableForComposite = CodeGlobalizer.RemoveSyntaxInvalidCharactersAndSpaces(resKeyInfo._resKeyVariableForComposite);
                        resKeyInfo._resKeyVariableForComposite = _complexKeyPrefix + resKeyInfo._resKeyVariableForComposite;
                        resKeyInfo._resKeyVariable = _resourceKeyPrefix + resKeyVarName;
                    }
                    else
                    {
                        resKeyInfo._resKeyVariable = _complexKeyPrefix + resKeyVarName;
                    }
                }
            }

            // For each key, later keys with the same name but a different actual key get suffixes
            // 1, 2, ... within this pass, when both are language-neutral or both are not. Example:
            // three different keys named "resKeyOpen" become "resKeyOpen", "resKeyOpen1",
            // "resKeyOpen2". Same-named keys with the same actual key stay equal so
            // SmartResourceKeyGenerator emits them once; names containing "Unknown" are numbered
            // regardless.
            for (int i = 0; i < _allResourceKeysInTheCode.Count; i++)
            {
                int numberOfMatchesKeep = 0;
                int numberOfMatchesComposite = 0;
                int numberOfMatchesUnknown = 0;
                int numberOfMatchesLanguageNeutral = 0;

                for (int j = i + 1; j < _allResourceKeysInTheCode.Count; j++)
                {
                    if (null != _allResourceKeysInTheCode[j]._resKeyVariable
                        && _allResourceKeysInTheCode[j]._resKeyVariable == _allResourceKeysInTheCode[i]._resKeyVariable)
                    {
                        if (_allResourceKeysInTheCode[j]._actualKey != _allResourceKeysInTheCode[i]._actualKey)
                        {
                            if ((_allResourceKeysInTheCode[j]._resKeyClass != ResKeyClass.LanguageNeutral) &&
                                (_allResourceKeysInTheCode[i]._resKeyClass != ResKeyClass.LanguageNeutral))
                            {
                                _allResourceKeysInTheCode[j]._resKeyVariable += ++numberOfMatchesKeep;
                            }
                            else if ((_allResourceKeysInTheCode[j]._resKeyClass == ResKeyClass.LanguageNeutral) &&
                                     (_allResourceKeysInTheCode[i]._resKeyClass == ResKeyClass.LanguageNeutral))
                            {
                                _allResourceKeysInTheCode[j]._resKeyVariable += ++numberOfMatchesLanguageNeutral;
                            }

                        }
                    }

                    if (null != _allResourceKeysInTheCode[j]._resKeyVariableForComposite
                        && _allResourceKeysInTheCode[j]._resKeyVariableForComposite == _allResourceKeysInTheCode[i]._resKeyVariableForComposite)
                    {
                        if (_allResourceKeysInTheCode[j]._actualKey != _allResourceKeysInTheCode[i]._actualKey)
                        {
                            if ((_allResourceKeysInTheCode[j]._resKeyClass != ResKeyClass.LanguageNeutral) &&
                                (_allResourceKeysInTheCode[i]._resKeyClass != ResKeyClass.LanguageNeutral))
                            {
                                _allResourceKeysInTheCode[j]._resKeyVariableForComposite += ++numberOfMatchesComposite;
                            }
                        }
                    }

                    if (_allResourceKeysInTheCode[j]._resKeyVariable == _allResourceKeysInTheCode[i]._resKeyVariable &&
                        _allResourceKeysInTheCode[i]._resKeyVariable.Contains(_unknownWord))
                    {
                        _allResourceKeysInTheCode[j]._resKeyVariable += ++numberOfMatchesUnknown;
                    }
                }
            }

            string resourceKeyDecl = GenerateRegionCode("Resource Keys", false) + "\r\n\r\n";

            string resKeyMarker = "";
            string vbAddQuoteChar = "";
            // Declaration word and literal prefix per format: C# and XML use a verbatim "@"
            // string, native C++ a wide "L" literal of type ResourceKey, VB "Dim", and the script
            // formats nothing.
            if (this._codeFormat == CodeFormat.CSMsaaPlayback || this._codeFormat == CodeFormat.XmlMsaaPlayback)
            {
                resKeyMarker = "string ";
                vbAddQuoteChar = "@";
            }
            else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
            {
                resKeyMarker = "String^ ";
            }
            else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
            {
                resKeyMarker = "ResourceKey ";
                vbAddQuoteChar = "L";
            }
            else if (this._codeFormat == CodeFormat.VBMsaaPlayback)
            {
                resKeyMarker = "Dim ";
            }
            else if (this._codeFormat == CodeFormat.VBScriptMsaaPlayback || this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
            {
                resKeyMarker = "";
            }

            string comment;
            if (this._codeFormat == CodeFormat.VBMsaaPlayback || this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
            {
                comment = "''";
            }
            else
            {
                comment = "///";
            }

            // Cleared so SmartResourceKeyGenerator can refill it with only the keys it emits.
            this._allResourceKeysInTheCode.Clear();

            string resKeyCodeSimple = null;
            string resKeyCodeLanguageNeutral = null;
            string resKeyCodeComplex = null;

            SmartResourceKeyGenerator(resKeyMarker, vbAddQuoteChar, out resKeyCodeSimple, out resKeyCodeLanguageNeutral, out resKeyCodeComplex);

            if ((null != resKeyCodeSimple) && (0 < resKeyCodeSimple.Length))
            {
                resourceKeyDecl += resKeyCodeSimple;
            }

            if ((null != resKeyCodeLanguageNeutral) && (0 < resKeyCodeLanguageNeutral.Length))
            {
                resourceKeyDecl = resourceKeyDecl + "\r\n\r\n\t" + comment + " LanguageNeutral Strings\r\n" + resKeyCodeLanguageNeutral;
            }
            if ((null != resKeyCodeComplex) && (0 < resKeyCodeComplex.Length))
            {
                resourceKeyDecl = resourceKeyDecl + "\r\n\r\n\t" + comment + " Complex Resource Keys\r\n" + resKeyCodeComplex;
            }

            List<string> notFoundStrings = GetNotFoundStrings();
            if (0 < notFoundStrings.Count)
            {
                resourceKeyDecl += "\r\n\t" + comment + " The following strings were not globalized:\r\n";

                foreach (string str in notFoundStrings)
                {
                    resourceKeyDecl += "\t" + comment + " " + str + "\r\n";
                }
            }
            resourceKeyDecl += "\r\n" + GenerateRegionCode("Resource Keys", true) + "\r\n\r\n";

            return resourceKeyDecl;
        }

        /// <summary>
        /// Orders the keys of a word so the best one is first; SmartResourceKeyGenerator emits the
        /// first and comments out the rest. All keys take the first key's name. A key ranks 0 when
        /// it comes from another process's .exe, a WinForms element with a non-managed type, or an
        /// id ending in -1 or 65535. Otherwise special files, loaded modules, the target's own
        /// module and fitting types add points, and each path separator subtracts one.
        /// </summary>
        private static void SortResourceKeys(ResourceStringInfo resStringInfo, ResourceWord resourceWord)
        {
            if (null != resourceWord)
            {
                if (null != resourceWord._resourceWordKeys)
                {
                    if (1 < resourceWord._resourceWordKeys.Count)
                    {
                        List<int> rankCollection = new List<int>();
                        string resKeyName = resourceWord._resourceWordKeys[0]._resKeyVariable;
                        foreach (ResourceKeyInfo resourceWordKey in resourceWord._resourceWordKeys)
                        {
                            resourceWordKey._resKeyVariable = resKeyName;
                            int currentRank = 0;
                            string resourceKey = resourceWordKey._actualKey;
                            // Skips the "RKB1[...]" prefix, tracking nested brackets, so the key
                            // is again split by its leading delimiter.
                            if (resourceKey.StartsWith("RKB", StringComparison.Ordinal))
                            {
                                int nestedLevel = 0;
                                int tmpCnt;

                                for (tmpCnt = resourceKey.IndexOf("[", StringComparison.Ordinal) + 1;
                                        tmpCnt < resourceKey.Length;
                                        tmpCnt++)
                                {
                                    if (']' == resourceKey[tmpCnt])
                                    {
                                        if (0 == nestedLevel)
                                        {
                                            resourceKey = resourceKey.Substring(tmpCnt + 1);
                                            break;
                                        }
                                        nestedLevel--;
                                    }
                                    if ('[' == resourceKey[tmpCnt]) nestedLevel++;
                                }
                            }

                            string[] resourceKeyParts = resourceKey.Split(new char[] { resourceKey[0] });
                            // Fix for HTMLString
                            if (resourceKeyParts.Length < 5)
                            {
                                // Keys with fewer than five fields end ranking for this word and
                                // leave its order as it was.
                                return;
                            }

                            foreach (SpecialResourceFile specialResourceFile in _specialResourceFiles)
                            {
                                if (resourceKeyParts[3].Contains(specialResourceFile._fileName))
                                {
                                    currentRank += specialResourceFile._weight;
                                    break;
                                }
                            }

                            // Worked example: "$..\res\x.dll", type ManagedString, no screen type
                            // and a target name not starting the file name give +20 for "$", -3
                            // for its three separator steps, and +20 for the type, 37 in all.
                            if (resourceKeyParts[3].StartsWith("$", StringComparison.Ordinal))
                            {
                                currentRank += _weightInLoadedModule;
                            }

                            string resourceFileName = null;
                            int pos;

                            if (-1 != (pos = resourceKeyParts[3].LastIndexOf("\\", StringComparison.Ordinal)))
                            {
                                resourceFileName = resourceKeyParts[3].Substring(pos + 1);
                                resourceFileName = resourceFileName.ToLower(CultureInfo.CurrentCulture);
                            }

                            if ((null != resourceFileName) && (null != resStringInfo._targetProcessName))
                            {
                                if (resourceFileName.StartsWith(resStringInfo._targetProcessName.ToLower(CultureInfo.CurrentCulture),
                                    StringComparison.Ordinal))
                                {
                                    currentRank += _weightInTargetMainModule;
                                }
                                else if (resourceFileName.EndsWith(".exe", StringComparison.Ordinal))
                                {
                                    // A resource in some other executable ranks 0 and the
                                    // remaining checks are skipped.
                                    rankCollection.Add(0);
                                    continue;
                                }
                            }

                            if ((null != resStringInfo._screenIdClassName) &&
                                (resStringInfo._screenIdClassName.ToLower(CultureInfo.CurrentCulture).
                                    Contains("winform")) && (resourceKeyParts[2] != "ManagedString"))
                            {
                                rankCollection.Add(0);
                            }
                            // resource ids -1 and 65535 are not reliable
                            else if (resourceKey.EndsWith("-1", StringComparison.Ordinal) || 
                                     resourceKey.EndsWith("65535", StringComparison.Ordinal))
                            {
                                rankCollection.Add(0);
                            }
                            else
                            {
                                string resourceFilePath = resourceKeyParts[3];
                                pos = 0;
                                // Subtracts one per step of this separator search; deeper paths
                                // rank lower.
                                while ((pos < resourceFilePath.Length) && (-1 != pos))
                                {
                                    pos = resourceFilePath.IndexOf("\\", pos + 1, StringComparison.Ordinal);
                                    currentRank--;
                                }
                                if (((resourceKeyParts[2] == "NativeMenuString") || (resourceKeyParts[2] == "CTMenuString"))
                                    && (null != resStringInfo._screenIdType) &&
                                    resStringInfo._screenIdType.ToLower(CultureInfo.CurrentCulture).Contains("menu"))
                                {
                                    currentRank += _weightMatchingType;
                                }
                                if ((null != resStringInfo._screenIdType) && 
                                    !resStringInfo._screenIdType.ToLower(CultureInfo.CurrentCulture).Contains("menu")
                                    && ((resourceKeyParts[2] == "NativeMenuString") || (resourceKeyParts[2] == "CTMenuString")))
                                {
                                    currentRank -= _weightMatchingType;
                                }
                                if ((null == resStringInfo._screenIdType) && 
                                    ((resourceKeyParts[2] == "Win32String") || (resourceKeyParts[2] == "Win32DialogString") || (resourceKeyParts[2] == "ManagedString")))
                                {
                                    currentRank += _weightMatchingType;
                                }
                                rankCollection.Add(currentRank);
                            }
                        }

                        // sort resource keys based on their rankings
                        for (int i = 0; i < resourceWord._resourceWordKeys.Count; i++)
                        {
                            // Selection sort by descending rank; the rank list is swapped in step
                            // with the keys so both stay aligned.
                            int selectionIndex = i;
                            for (int j = i + 1; j < rankCollection.Count; j++)
                            {
                                if (rankCollection[j] > rankCollection[selectionIndex])
                                {
                                    selectionIndex = j;
                                }
                            }

                            ResourceKeyInfo resKeyInfo = new ResourceKeyInfo(resourceWord._resourceWordKeys[i]);
                            resourceWord._resourceWordKeys[i] = resourceWord._resourceWordKeys[selectionIndex];
                            resourceWord._resourceWordKeys[selectionIndex] = resKeyInfo;

                            int tmp = rankCollection[i];
                            rankCollection[i] = rankCollection[selectionIndex];
                            rankCollection[selectionIndex] = tmp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the key declarations for every word of every phrase. Keys whose actual key and
        /// name were already emitted are skipped. For a word's first key, Simple keys and composite
        /// bases go to the plain section, language-neutral keys to a LanguageNeutralString section
        /// and Complex keys to a ComplexResourceKeyNative section. Later keys are alternatives,
        /// written as comments inside a region named after the word's text, class and type.
        /// </summary>
        private void SmartResourceKeyGenerator(string stringDecl, string stringPrefix, out string codeResKeySimple, out string codeResKeyLanguageNeutral, out string codeResKeyComplex)
        {
            codeResKeyComplex = codeResKeyLanguageNeutral = codeResKeySimple = "";

            string comment;
            if (this._codeFormat == CodeFormat.VBMsaaPlayback || this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
            {
                comment = "''";
            }
            else
            {
                comment = "///";
            }

            foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
            {
                for (int phraseIndex = 0; phraseIndex < resourceStringInfo._Phrases.Count; phraseIndex++)
                {
                    for (int resourceWordIndex = 0; resourceWordIndex < resourceStringInfo.ResourceWordCount(phraseIndex); resourceWordIndex++)
                    {
                        ResourceWord resourceWord = resourceStringInfo.GetResourceWordAt(resourceWordIndex, phraseIndex);
                        if (null == resourceWord)
                        {
                            continue;
                        }

                        // Must run before emitting, so the best key is at index 0 and all keys
                        // share its name.
                        SortResourceKeys(resourceStringInfo, resourceWord);

                        for (int resKeyIndex = 0;
                             null != resourceWord && null != resourceWord._resourceWordKeys && resKeyIndex < resourceWord._resourceWordKeys.Count;
                             resKeyIndex++)
                        {
                            ResourceKeyInfo resKeyInfo = resourceWord._resourceWordKeys[resKeyIndex];

                            bool quitOuter = false;
                            foreach (ResourceKeyInfo resKeyInfoStored in this._allResourceKeysInTheCode)
                            {
                                if (resKeyInfoStored._actualKey == resKeyInfo._actualKey &&
                                    resKeyInfo._resKeyVariable == resKeyInfoStored._resKeyVariable)
                                {
                                    quitOuter = true;
                                    break;
                                }
                            }
                            if (quitOuter)
                            {
                                continue;
                            }
                            _allResourceKeysInTheCode.Add(resKeyInfo);

                            if (0 == resKeyIndex)
                            {
                                if (resKeyInfo._actualKey.EndsWith("-1", StringComparison.Ordinal) || resKeyInfo._actualKey.EndsWith("65535", StringComparison.Ordinal))
                                {
                                    codeResKeySimple += "\t" + comment + " Warning: Resource Keys that contain -1 are not reliable\r\n";
                                }
                                // A Complex key with a composite name also lands here, declaring
                                // its plain key string under its "resKey" name before the complex
                                // declaration below.
                                if ((ResKeyClass.Simple == resKeyInfo._resKeyClass) || (null != resKeyInfo._resKeyVariableForComposite))
                                {
                                    //normal resourcekey
                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                                    {
                                        codeResKeySimple += "\t" + stringDecl + resKeyInfo._resKeyVariable +
                                                              " As String = " + stringPrefix + "\"" +
                                                              resKeyInfo._actualKey + "\"\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.VBScriptMsaaPlayback || this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                                    {
                                        codeResKeySimple += "\t" + stringDecl + resKeyInfo._resKeyVariable +
                                                              " = " + stringPrefix + "\"" + resKeyInfo._actualKey + "\"\r\n";
                                    }
                                    else
                                    {
                                        codeResKeySimple += "\t" + stringDecl + resKeyInfo._resKeyVariable +
                                                              " = " + stringPrefix + "\"" + resKeyInfo._actualKey + "\";\r\n";
                                    }
                                }
                                if (ResKeyClass.LanguageNeutral == resKeyInfo._resKeyClass)
                                {
                                    // Language-neutral declarations use only the text field of the
                                    // synthetic key.
                                    string resourceKey = resKeyInfo._actualKey.Split(new char[] { resKeyInfo._actualKey[0] })[1];
                                    // Quotes are doubled for verbatim C#, XML and VB literals and
                                    // backslash-escaped for C++.
                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback || this._codeFormat == CodeFormat.CSMsaaPlayback || this._codeFormat == CodeFormat.XmlMsaaPlayback)
                                    {
                                        resourceKey = resourceKey.Replace("\"", "\"\"");
                                    }
                                    else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback || this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                    {
                                        resourceKey = resourceKey.Replace("\"", "\\\"");
                                    }
                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + stringDecl + resKeyInfo._resKeyVariable +
                                                                      " As LanguageNeutralString = New LanguageNeutralString(" +
                                                                      stringPrefix + "\"" + resourceKey + "\")\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.CSMsaaPlayback)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + "LanguageNeutralString " + resKeyInfo._resKeyVariable +
                                                                        " = new LanguageNeutralString(" +
                                                                        stringPrefix + "\"" + resourceKey + "\");\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + "LanguageNeutralString " + resKeyInfo._resKeyVariable +
                                                                        " = gcnew LanguageNeutralString(" +
                                                                        stringPrefix + "\"" + resourceKey + "\");\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + "LanguageNeutralString " + resKeyInfo._resKeyVariable +
                                                                        "(" + stringPrefix + "\"" + resourceKey + "\");\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.XmlMsaaPlayback)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + "LanguageNeutralString " + resKeyInfo._resKeyVariable +
                                                                        " = new LanguageNeutralString(" +
                                                                        stringPrefix + "\"" + resourceKey + "\");\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.ElementIdentificationFormat)
                                    {
                                        codeResKeyLanguageNeutral += "\t" + "LanguageNeutralString " + resKeyInfo._resKeyVariable +
                                                                        " = LanguageNeutralString(" +
                                                                        stringPrefix + "\"" + resourceKey + "\");\r\n";
                                    }
                                }
                                if (ResKeyClass.Complex == resKeyInfo._resKeyClass)
                                {
                                    string resKeyGenerator = "";

                                    Phrase phrase = resourceStringInfo._Phrases[phraseIndex];
                                    // Takes the word at the same position in the first phrase; its
                                    // first key decides the declared composite name.
                                    ResourceWord resourceWord0 = resourceStringInfo.GetResourceWordAt(resourceWordIndex, 0);

                                    ResourceKeyInfo resKeyInfoOfTheBaseWord = null;
                                    if (resourceWord0 != null)
                                    {
                                        resKeyInfoOfTheBaseWord = resourceWord0._resourceWordKeys[0];
                                    }
                                    else
                                    {
                                        resKeyInfoOfTheBaseWord = resKeyInfo;
                                    }

                                    string resKeyVarName = (null == resKeyInfoOfTheBaseWord._resKeyVariableForComposite) ?
                                                                    resKeyInfoOfTheBaseWord._resKeyVariable :
                                                                    resKeyInfoOfTheBaseWord._resKeyVariableForComposite;

                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                                    {
                                        resKeyGenerator = stringDecl + resKeyVarName + " As ComplexResourceKeyNative = " +
                                                          "New ComplexResourceKeyNative(";
                                    }
                                    else if (this._codeFormat == CodeFormat.CSMsaaPlayback)
                                    {
                                        resKeyGenerator = "ComplexResourceKeyNative " + resKeyVarName + " = new ComplexResourceKeyNative(";
                                    }
                                    else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                                    {
                                        resKeyGenerator = "ComplexResourceKeyNative " + resKeyVarName + " = gcnew ComplexResourceKeyNative(";
                                    }
                                    else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                    {
                                        resKeyGenerator = "ComplexResourceKeyNative " + resKeyVarName + "(";
                                    }
                                    else if (this._codeFormat == CodeFormat.XmlMsaaPlayback)
                                    {
                                        resKeyGenerator = "ComplexResourceKeyNative " + resKeyVarName + " = new ComplexResourceKeyNative(";
                                    }
                                    else if (this._codeFormat == CodeFormat.ElementIdentificationFormat)
                                    {
                                        resKeyGenerator = "ComplexResourceKeyNative " + resKeyVarName + " = ComplexResourceKeyNative(";
                                    }

                                    // Complex declarations of alternative phrases are written as
                                    // comments, so only the first phrase produces live code.
                                    if (0 == phraseIndex)
                                    {
                                        codeResKeyComplex += "\t" + resKeyGenerator;
                                    }
                                    else
                                    {
                                        codeResKeyComplex += "\t" + comment + resKeyGenerator;
                                    }

                                    // A hashed base is referenced by its key variable; native C++
                                    // also gets the child count first. A base without a hash is
                                    // written as the literal "{text}".
                                    if (null != phrase._baseResourseWord._hash)
                                    {
                                        if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                        {
                                            codeResKeyComplex += (phrase.ResourceWordCount - 1).ToString(CultureInfo.InvariantCulture) + ", ";
                                        }
                                        codeResKeyComplex += phrase._baseResourseWord._resourceWordKeys[0]._resKeyVariable;
                                    }
                                    else
                                    {
                                        codeResKeyComplex += stringPrefix + "\"{";
                                        codeResKeyComplex += phrase._baseResourseWord._internalString;
                                        codeResKeyComplex += "}\"";
                                    }

                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback) codeResKeyComplex += ", New String() {";
                                    else if (this._codeFormat == CodeFormat.CSMsaaPlayback) codeResKeyComplex += ", new string[] {";
                                    else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback) codeResKeyComplex += ", gcnew array <String^> { ";
                                    else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback) codeResKeyComplex += ", ";
                                    else if (this._codeFormat == CodeFormat.XmlMsaaPlayback) codeResKeyComplex += ", new string[] {";
                                    else if (this._codeFormat == CodeFormat.ElementIdentificationFormat) codeResKeyComplex += ", {";

                                    // Children contribute the names of their first keys in order;
                                    // the trailing separator is trimmed afterwards.
                                    for (int tmpPhraseIndex = 1; tmpPhraseIndex < phrase.ResourceWordCount; tmpPhraseIndex++)
                                    {
                                        ResourceWord component = phrase.GetResourceWordAt(tmpPhraseIndex);
                                        if (null == component)
                                        {
                                            continue;
                                        }
                                        codeResKeyComplex += component._resourceWordKeys[0]._resKeyVariable + ", ";
                                    }
                                    codeResKeyComplex = codeResKeyComplex.TrimEnd(new char[] { ' ', ',' });

                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                                    {
                                        codeResKeyComplex += "})\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.CSMsaaPlayback || this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                                    {
                                        codeResKeyComplex += "});\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                    {
                                        codeResKeyComplex += ");\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.XmlMsaaPlayback)
                                    {
                                        codeResKeyComplex += "});\r\n";
                                    }
                                    else if (this._codeFormat == CodeFormat.ElementIdentificationFormat)
                                    {
                                        codeResKeyComplex += "});\r\n";
                                    }
                                }
                            }
                            else
                            {
                                if (ResKeyClass.Complex != resKeyInfo._resKeyClass)
                                {
                                    // The region for alternatives opens at the second key and
                                    // closes after the last, so words with one key produce none.
                                    if (1 == resKeyIndex)
                                    {
                                        string resDesc = "\"" + resourceWord._internalString + "\"";

                                        if (null != resourceStringInfo._screenIdClassName && 
                                            0 < resourceStringInfo._screenIdClassName.Length)
                                        {
                                            resDesc += " Class = \"" + resourceStringInfo._screenIdClassName + "\"";
                                        }
                                        if (null != resourceStringInfo._screenIdType && 
                                            0 < resourceStringInfo._screenIdType.Length)
                                        {
                                            resDesc += " Type = \"" + resourceStringInfo._screenIdType + "\"";
                                        }

                                        codeResKeySimple += GenerateRegionCode(resDesc, false) + "\r\n";
                                    }

                                    if (this._codeFormat == CodeFormat.VBMsaaPlayback || this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
                                    {
                                        if (resKeyInfo._actualKey.EndsWith("-1", StringComparison.Ordinal) || 
                                            resKeyInfo._actualKey.EndsWith("65535", StringComparison.Ordinal))
                                        {
                                            codeResKeySimple += "\t" + comment + " Warning: Resource Keys that contain -1 are not reliable\r\n";
                                        }

                                        codeResKeySimple += "\t" + comment + " " + stringDecl + resKeyInfo._resKeyVariable + " = " + stringPrefix +
                                                              "\"" + resKeyInfo._actualKey + "\"\r\n";
                                    }
                                    else
                                    {
                                        if (resKeyInfo._actualKey.EndsWith("-1", StringComparison.Ordinal) ||
                                            resKeyInfo._actualKey.EndsWith("65535", StringComparison.Ordinal))
                                        {
                                            codeResKeySimple += "\t" + comment + " Warning: Resource Keys that contain -1 are not reliable\r\n";
                                        }
                                        codeResKeySimple += "\t" + comment + " " + stringDecl + resKeyInfo._resKeyVariable + " = " + stringPrefix +
                                                              "\"" + resKeyInfo._actualKey + "\";\r\n";
                                    }
                                    if (resKeyIndex == (resourceWord._resourceWordKeys.Count - 1))
                                    {
                                        codeResKeySimple += GenerateRegionCode("", true) + "\r\n";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each intermediate query id, every entry listing that index whose GUID occurs in it
        /// is resolved. With a key, the GUID becomes "{n}" (or "{variable}" for element
        /// identification) and the variable goes into an argument list opened at the first one.
        /// Without a key, the GUID is replaced by the plain text. Example in C#: two keyed values
        /// give "...'{0}'...'{1}'\", new string[] { resKeyOk, resKeyMain } ".
        /// </summary>
        private void CreateGlobalizedQueryIds()
        {
            SetStatusBarText(this._globalizationStatusStrip, "Creating GlobalizedQuery Ids ... ");

            for (int i = 0; i < _intermediateQueryIds.Count; i++)
            {
                bool hasLocalizedStrings = false;
                int localizedCounter = 0;

                string composedString = null;

                composedString = _intermediateQueryIds[i];
            
                hasLocalizedStrings = false;
                    
                foreach (ResourceStringInfo resourceStringInfo in _globalizationTable)
                {
                    foreach (int queryIdIndex in resourceStringInfo._queryIdIndexes)
                    {
                        if (queryIdIndex == i &&
                            -1 != _intermediateQueryIds[i].IndexOf(resourceStringInfo._nonGlobalizedStringId, StringComparison.Ordinal))
                        {
                            string resKeyVariable = null;
                            // The composite name, when present, is preferred because it names the
                            // declared ComplexResourceKeyNative.
                            if ((null != resourceStringInfo._Phrases[0]._baseResourseWord._resourceWordKeys) &&
                                (0 < resourceStringInfo._Phrases[0]._baseResourseWord._resourceWordKeys.Count))
                            {
                                if (null != resourceStringInfo._Phrases[0]._baseResourseWord._resourceWordKeys[0]._resKeyVariableForComposite)
                                {
                                    resKeyVariable = resourceStringInfo._Phrases[0]._baseResourseWord._resourceWordKeys[0]._resKeyVariableForComposite;
                                }
                                else
                                {
                                    resKeyVariable = resourceStringInfo._Phrases[0]._baseResourseWord._resourceWordKeys[0]._resKeyVariable;
                                }

                                // Script formats use only plain key strings; a language-neutral or
                                // complex variable falls back to the literal text.
                                if ((this._codeFormat == CodeFormat.PerlScriptMsaaPlayback) ||
                                    (this._codeFormat == CodeFormat.VBScriptMsaaPlayback) ||
                                    (this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                                   )
                                {
                                    foreach (ResourceKeyInfo resKeyInfo in _allResourceKeysInTheCode)
                                    {
                                        if (resKeyInfo._resKeyVariable == resKeyVariable)
                                        {
                                            if ((resKeyInfo._resKeyClass == ResKeyClass.LanguageNeutral) ||
                                                (resKeyInfo._resKeyClass == ResKeyClass.Complex))
                                            {
                                                resKeyVariable = null;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                                
                            if (null != resKeyVariable)
                            {
                                if (0 == localizedCounter)
                                {
                                    if (this._codeFormat == CodeFormat.CSMsaaPlayback)
                                    {
                                        if (CodeGlobalizer._codeGeneratorOptions.GenerateQidsInSeparateRegion)
                                        {
                                            composedString += ", new object[] { ";
                                        }
                                        else
                                        {
                                            composedString += ", new string[] { ";
                                        }
                                    }
                                    else if (this._codeFormat == CodeFormat.ManagedCppMsaaPlayback)
                                    {
                                        if (CodeGlobalizer._codeGeneratorOptions.GenerateQidsInSeparateRegion)
                                        {
                                            composedString += ", gcnew array <Object^> { ";
                                        }
                                        else
                                        {
                                            composedString += ", gcnew array <String^> { ";
                                        }
                                    }
                                    else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                                    {
                                        composedString += ", ";
                                    }
                                    else if (this._codeFormat == CodeFormat.VBMsaaPlayback)
                                    {
                                        if (CodeGlobalizer._codeGeneratorOptions.GenerateQidsInSeparateRegion)
                                        {
                                            composedString += ", New Object() { ";
                                        }
                                        else
                                        {
                                            composedString += ", New String() { ";
                                        }
                                    }
                                    else if (this._codeFormat == CodeFormat.VBScriptMsaaPlayback)
                                    {
                                        composedString += ", array (";
                                    }
                                    else if (this._codeFormat == CodeFormat.JavaScriptMsaaPlayback)
                                    {
                                        composedString += ", new Array (";
                                    }
                                    hasLocalizedStrings = true;
                                }

                                if ((CodeFormat.CSMsaaPlayback == this._codeFormat || CodeFormat.ManagedCppMsaaPlayback == this._codeFormat) ||
                                    (CodeFormat.VBMsaaPlayback == this._codeFormat) || (CodeFormat.NativeCppMsaaPlayback == this._codeFormat) ||
                                    (CodeFormat.VBScriptMsaaPlayback == this._codeFormat) || (CodeFormat.JavaScriptMsaaPlayback == this._codeFormat))
                                {
                                    // Slots are numbered in the order entries are met in the
                                    // table, which follows first appearance in the recorded steps.
                                    composedString = composedString.Replace(resourceStringInfo._nonGlobalizedStringId,
                                                                            "{" + localizedCounter.ToString(CultureInfo.CurrentCulture) + "}");
                                }
                                else if (this._codeFormat == CodeFormat.ElementIdentificationFormat)
                                {
                                     composedString = composedString.Replace(resourceStringInfo._nonGlobalizedStringId, "{" + resKeyVariable + "}");
                                }

                                if (this._codeFormat != CodeFormat.ElementIdentificationFormat)
                                {
                                    if (0 != localizedCounter)
                                    {
                                        composedString += ", ";
                                    }
                                    // Native C++ passes language-neutral and complex objects
                                    // either by address or through a cast, depending on the
                                    // options.
                                    if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback && 
                                        (ResKeyClass.LanguageNeutral == resourceStringInfo._Phrases[0]._baseResourseWord._resKeyClass || 
                                         ResKeyClass.Complex == resourceStringInfo._Phrases[0]._baseResourseWord._resKeyClass ))
                                    {
                                        if (CodeGlobalizer._codeGeneratorOptions.GenerateQidsInSeparateRegion && !CodeGlobalizer._codeGeneratorOptions.GenerateDefineQIdForNative)
                                        {
                                            composedString = composedString + "&" + resKeyVariable;
                                        }
                                        else
                                        {
                                            //e.g. _T("{testQueryId}")
                                            composedString = composedString + "(wchar_t*) " + resKeyVariable;
                                        }
                                    }
                                    else
                                    {
                                        composedString += resKeyVariable;
                                    }
                                }
                                localizedCounter++;
                            }
                            else
                            {
                                // Outside Classic mode the fixed hash wrapper added when the entry
                                // was created is stripped again.
                                string noPLString = resourceStringInfo._Phrases[0]._actualString;
                                if (CodeGlobalizer._codeGeneratorOptions.PlocStyle != PlocStyles.Classic)
                                {
                                    noPLString = noPLString.Replace("[" + NON_PLOC_HASH + "][", "");
                                    noPLString = noPLString.TrimEnd(']');
                                }
                                composedString = composedString.Replace(resourceStringInfo._nonGlobalizedStringId, noPLString);
                            }
                            // Each entry is resolved at most once per query id.
                            break;
                        }
                    }
                }
                // Only C#, managed C++ and VB open a brace that needs closing; the script formats
                // close their call and append the slot count, or ", 0, 0" when nothing was
                // localized.
                if (hasLocalizedStrings && ((CodeFormat.CSMsaaPlayback == this._codeFormat) || 
                                            (CodeFormat.ManagedCppMsaaPlayback == this._codeFormat) || 
                                            (CodeFormat.VBMsaaPlayback == this._codeFormat)))
                {
                    composedString += " } ";
                }
                else if ((CodeFormat.VBScriptMsaaPlayback == this._codeFormat) || (CodeFormat.JavaScriptMsaaPlayback == this._codeFormat))
                {
                    if (0 == localizedCounter)
                    {
                        composedString += ", 0, 0";
                    }
                    else
                    {
                        composedString += "), " + localizedCounter.ToString(CultureInfo.InvariantCulture);
                    }
                }
                // Added for every intermediate id, so indexes stay aligned with _originalQueryIds.
                _globalizedQueryIds.Add(composedString);
            }
        }

        /// <summary>
        /// Puts the key declarations before the code, then replaces every occurrence of each
        /// original query id with its globalized form, first to last.
        /// </summary>
        private string FinalizeGlobalization(string originalCode, string resKeyCode)
        {
            SetStatusBarText(this._globalizationStatusStrip, "Finalizing globalization ... ");

            string finalCode = resKeyCode;
            finalCode += originalCode;
            for (int i = 0; i < _originalQueryIds.Count; i++)
            {
                if (null != _globalizedQueryIds[i])
                {
                    finalCode = finalCode.Replace(_originalQueryIds[i], _globalizedQueryIds[i]);
                }
            }

            return finalCode;
        }

        /// <summary>
        /// Returns the same fixed hash on every call.
        /// </summary>
        private static string CreateUniqueHasCode()
        {
            return NON_PLOC_HASH;
        }

        /// <summary>
        /// Globalizes bare query ids. Each id is quoted and scanned for Name and AccessibleName
        /// values with a blank recorded step carrying only the main module path; the text handed to
        /// GlobalizeCode is just the quoted ids, one per line. The result is therefore the key
        /// declarations, the end marker and the rewritten ids.
        /// </summary>
        internal String GlobalizeQueryIds(string[] queryIds, List<string> loadedModules, string targetProcessName, string mainModulePath, out string endOfResKeyCodeMarker)
        {
            string globalizedQueryIds = "";
            List<string> parametersToGlobalize = new List<string>();
            parametersToGlobalize.Add("Name");
            parametersToGlobalize.Add("AccessibleName");

            if (null == loadedModules)
            {
                loadedModules = new List<string>();
            }

            ClearGlobalizationTables();

            // A non-null step makes UpdateResourceStringInfoTable also read Role values.
            RecordedStep rs = new RecordedStep(null, null, new Point(), System.DateTime.Now);
            rs.RecordingOptions = new NativeCollectorRecordingOptions();
            rs._mainModulePath = mainModulePath;

            for (int i = 0; i < queryIds.Length; i++)
            {
                string queryId = "\"" + queryIds[i] + "\"";
                UpdateResourceStringInfoTable(rs, queryId, i, parametersToGlobalize, targetProcessName, loadedModules.ToArray());

                globalizedQueryIds += queryId + "\r\n";
            }
            globalizedQueryIds = globalizedQueryIds.TrimEnd(new char[] {'\n', '\r'});

            return GlobalizeCode(globalizedQueryIds,
                                    CodeGlobalizer._codeGeneratorOptions.SearchDirectory,
                                    CodeGlobalizer._codeGeneratorOptions.SearchStrategy,
                                    CodeGlobalizer._codeGeneratorOptions.ResourceType,
                                    out endOfResKeyCodeMarker);
        }

        /// <summary>
        /// Finds keys for a list of strings. The first character of originalCode separates the
        /// strings, so "|Open|Save" yields "Open" and "Save". Each becomes a synthetic query id
        /// "String='...'" with a delimiter not found in it and a fake role. Only the key
        /// declarations before the end marker are returned; null or empty input returns null.
        /// </summary>
        internal string GlobalizeStrings(string originalCode, List<string> loadedModules, string targetProcessName, string mainModulePath)
        {
            int globalizedQueryIdIndex = 0;
            string endOfResKeyCodeMarker = null;
            string globalizedOriginalQueryMarker = "String";

            if (null == loadedModules)
            {
                loadedModules = new List<string>();
            }

            if(null == originalCode || 1 > originalCode.Length)
            {
                return null;
            } 
            char splitter = originalCode[0];
            string[] originalStrings = originalCode.Split(new char[]{splitter}, StringSplitOptions.RemoveEmptyEntries);
            List<string> parametersToGlobalize = new List<string>();
            parametersToGlobalize.Add(globalizedOriginalQueryMarker);

            ClearGlobalizationTables();

            foreach (string originalString in originalStrings)
            {
                // Tries characters from ';' upward until one is absent from the string; "a;b"
                // therefore uses '<'.
                char candDelim = ';';
                bool foundDelimeter = false;
                for (; candDelim < 254; candDelim++)
                {
                    if (-1 == originalString.IndexOf(candDelim))
                    {
                        foundDelimeter = true;
                        break;
                    }
                }
                if (!foundDelimeter)
                {
                    throw new System.InvalidOperationException("Can not find unique delimiter for " + originalString);
                }

                string queryId = string.Format("\"{0}{1}='{2}'\"", candDelim, globalizedOriginalQueryMarker, originalString);
                // The role clause sits after the closing quote but still inside the single
                // segment, so it is read as the element type.
                queryId += "&& Role = 'fake'";

                RecordedStep rs = new RecordedStep(null, "Globalization", new Point(), System.DateTime.Now);
                rs.RecordingOptions = new NativeCollectorRecordingOptions();
                rs._mainModulePath = mainModulePath;
            
                UpdateResourceStringInfoTable(rs, queryId, globalizedQueryIdIndex++, parametersToGlobalize, targetProcessName, loadedModules.ToArray());
            }

            string globalizedStrings = GlobalizeCode(originalCode,
                                    CodeGlobalizer._codeGeneratorOptions.SearchDirectory,
                                    CodeGlobalizer._codeGeneratorOptions.SearchStrategy,
                                    CodeGlobalizer._codeGeneratorOptions.ResourceType,
                                    out endOfResKeyCodeMarker);
            int index;
            if(-1 != (index = globalizedStrings.IndexOf(endOfResKeyCodeMarker)))
            {
                globalizedStrings = globalizedStrings.Substring(0, index);
            }      
            return globalizedStrings;
        }

        /// <summary>
        /// Finds calls to the given functions in existing code and globalizes their first string
        /// argument: ".Name(" for C# and VB, "Name(L" for native C++. The argument runs to the
        /// first ')' and is used only if the character before it is '"'. Any other format returns
        /// null. The whole code is then globalized and the end marker removed.
        /// </summary>
        internal string GlobalizeExistingCode(string originalCode, string[] functionNames, List<string> parametersToGlobalize, List<string> loadedModules, string targetProcessName, string mainModulePath)
        {
            int globalizedQueryIdIndex = 0;
            string endOfResKeyCodeMarker= null;

            foreach (string functionName in functionNames)
            {
                string functionBeginMarker = null;

                if ((this._codeFormat == CodeFormat.CSMsaaPlayback) || (this._codeFormat == CodeFormat.VBMsaaPlayback))
                {
                    functionBeginMarker = "." + functionName + "(";
                }
                else if (this._codeFormat == CodeFormat.NativeCppMsaaPlayback)
                {
                    functionBeginMarker = functionName + "(L";
                }

                if (null == functionBeginMarker)
                {
                    return null;
                }

                int beginIndex, endIndex;
                beginIndex = endIndex = 0;
                while (beginIndex < originalCode.Length && endIndex < originalCode.Length)
                {
                    if (-1 != (beginIndex = originalCode.IndexOf(functionBeginMarker, endIndex, StringComparison.Ordinal)))
                    {
                        if (-1 != (endIndex = originalCode.IndexOf(")", beginIndex, StringComparison.Ordinal)))
                        {
                            // The taken text keeps its quotes, and '@' characters are removed, so
                            // values look like the quoted ids of the other entry points.
                            if ('"' == originalCode[endIndex - 1])
                            {
                                string screenIdValue = originalCode.Substring(beginIndex + functionBeginMarker.Length, endIndex - beginIndex - functionBeginMarker.Length);
                                screenIdValue = screenIdValue.Replace("@", "");

                                RecordedStep rs = new RecordedStep(null, "Globalization", new Point(), System.DateTime.Now);
                                rs.RecordingOptions = new NativeCollectorRecordingOptions();
                                rs._mainModulePath = mainModulePath;

                                UpdateResourceStringInfoTable(rs, screenIdValue, globalizedQueryIdIndex++, parametersToGlobalize, targetProcessName, loadedModules.ToArray());
                            }
                        }
                        else
                        {
                            // A call with no ')' after it stops the whole run with an exception.
                            throw new System.ArgumentException("Syntax error - \")\" expected");
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            string globalizedCode = GlobalizeCode(originalCode,
                                    CodeGlobalizer._codeGeneratorOptions.SearchDirectory,
                                    CodeGlobalizer._codeGeneratorOptions.SearchStrategy,
                                    CodeGlobalizer._codeGeneratorOptions.ResourceType,
                                    out endOfResKeyCodeMarker);
            globalizedCode = globalizedCode.Replace(endOfResKeyCodeMarker, "");

            return globalizedCode;
        }
      
        /// <summary>
        /// For NoStringBrackets text, replaces a '[' and the ']' HASH_LENGTH + 1 characters later
        /// with '^', so Phrase does not treat an inner hash as a token. Example: "[ABCDE]Open"
        /// becomes "^ABCDE^Open". Other brackets are left as they are.
        /// </summary>
        internal static string UpdateNonGlobalizedStringForNonConventionalPLoc(string nonGlobalizedString)
        {
            for (int i = nonGlobalizedString.IndexOf('['); -1 != i; i = nonGlobalizedString.IndexOf('[', i))
            {
                // we found an open bracket with closing 5 symbols later. 
                if (-1 != i && (i+HASH_LENGTH+1 < nonGlobalizedString.Length) && 
                    (nonGlobalizedString[i + HASH_LENGTH + 1] == ']'))
                {
                    // in this case replace brackets by ^'s so they are not consumed by
                    // the parsetree
                    nonGlobalizedString = nonGlobalizedString.Remove(i, 1);
                    nonGlobalizedString = nonGlobalizedString.Insert(i, "^");
                    nonGlobalizedString = nonGlobalizedString.Remove(i + HASH_LENGTH+1, 1);
                    nonGlobalizedString = nonGlobalizedString.Insert(i + HASH_LENGTH+1, "^");
                    // skip processed string
                    i = i + HASH_LENGTH+1;
                }
                else
                {
                    i++;
                    continue;
                }
            }
            return nonGlobalizedString;
        }

        /// <summary>
        /// Registers the values of the given parameters in one query id. Segment by segment it
        /// reads Role (only with a recorded step), ClassName and the parameter value. It reuses a
        /// table entry with the same text and compatible type and class, or creates one, then
        /// replaces the value in the intermediate id with that entry's GUID. Both the original and
        /// the intermediate id are appended to the parallel lists.
        /// </summary>
        internal void UpdateResourceStringInfoTable(RecordedStep recordedStep, string queryId, int queryIdIndex, List<string> parametersToGlobalize, string targetProcessName, string[] resourceFileNames)
        {
            int index, endScreenIdIndex, valueLength = 0, parameterSubIndex;
            int counter;
            string intermediateQueryId = queryId;

            foreach (string parametersToGlobalizeName in parametersToGlobalize)
            {
                // Starting at 1 makes the first search begin at index 2, after the opening quote
                // and the delimiter.
                counter = endScreenIdIndex = index = 1;
                string screenIdType;
                string screenIdClassName;
                while (endScreenIdIndex < intermediateQueryId.Length)
                {
                    if (null != recordedStep)
                    {
                        index = IndexOfNextParameterValue(intermediateQueryId, "Role", counter + 1, out valueLength, out endScreenIdIndex, out parameterSubIndex);
                    }
                    
                    if (-1 != index && 0 < valueLength)
                    {
                        screenIdType = intermediateQueryId.Substring(index, valueLength);
                    }
                    else
                    {
                        screenIdType = null;
                    }

                    screenIdClassName = null;
                    
                    if (parametersToGlobalizeName != "ClassName")
                    {
                        index = IndexOfNextParameterValue(intermediateQueryId, "ClassName", counter + 1, out valueLength, out endScreenIdIndex, out parameterSubIndex);
                        if (-1 != index && 0 < valueLength)
                        {
                            screenIdClassName = intermediateQueryId.Substring(index, valueLength);
                        }
                    }

                    index = IndexOfNextParameterValue(intermediateQueryId, parametersToGlobalizeName, counter + 1, out valueLength, out endScreenIdIndex, out parameterSubIndex);
                    if (-1 != index && 0 < valueLength)
                    {
                        string screenIdValue = intermediateQueryId.Substring(index, valueLength);
                        // Three quotes in a row cannot come from escaping and are reported; the
                        // value is still processed.
                        if (-1 != screenIdValue.IndexOf("\'\'\'", StringComparison.Ordinal))
                        {
                            ProcessErrorMessages("Invalid number of consequent \"'\" in clause (should not be more than 2) - " + screenIdValue,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.DefaultDesktopOnly);
                        }

                        // Escaped quote pairs collapse to one quote, giving the runtime text.
                        screenIdValue = screenIdValue.Replace("\'\'", "\'");

                        if (_codeGeneratorOptions.PlocStyle != PlocStyles.Classic)
                        {
                            if (CodeGlobalizer._codeGeneratorOptions.PlocStyle == PlocStyles.NoStringBrackets)
                            {
                                screenIdValue = UpdateNonGlobalizedStringForNonConventionalPLoc(screenIdValue); 
                            }
                            screenIdValue = "[" + CreateUniqueHasCode() + "][" + screenIdValue + "]";
                        }
    
                        Phrase phraseToSearch = new Phrase(screenIdValue);
                        bool runtimeStringMatched = false;
                        string nonGlobalizedStringId = null;
                        foreach (ResourceStringInfo resInfo in _globalizationTable)
                        {
                            // Outside Classic mode, a missing type or class on either side acts as
                            // a wildcard; Classic mode ignores both.
                            if (resInfo._Phrases[0]._baseResourseWord.Compare(phraseToSearch._baseResourseWord, false))
                            {
                                if ((_codeGeneratorOptions.PlocStyle == PlocStyles.Classic) ||
                                    (((null == screenIdType) || (null == resInfo._screenIdType) || (resInfo._screenIdType == screenIdType)) &&
                                     ((null == screenIdClassName) || (null == resInfo._screenIdClassName) || (resInfo._screenIdClassName == screenIdClassName))))
                                {
                                    if (!resInfo._queryIdIndexes.Contains(queryIdIndex))
                                    {
                                        resInfo._queryIdIndexes.Add(queryIdIndex);
                                    }
                                    nonGlobalizedStringId = resInfo._nonGlobalizedStringId;
                                    runtimeStringMatched = true;
                                    break;
                                }
                            } 
                        } // foreach
                    
                        // No matching entry: a new one is created with its own GUID. The class
                        // name may come from the recorded element at the segment's ordinal, and
                        // the step's main module path is kept for relative paths.
                        if (!runtimeStringMatched)
                        {
                            // heuristic - retreive textual control name.
                            if ((parameterSubIndex < 2) && (screenIdClassName == null))
                            {
                                if ((recordedStep != null) && (recordedStep.MsaaElements != null) && 
                                    (recordedStep.MsaaElements.Count > parameterSubIndex))
                                {
                                    screenIdClassName = recordedStep.MsaaElements[parameterSubIndex].ClassName;
                                }
                            }

                            string moduleName = null;
                            if (recordedStep != null)
                            {
                                moduleName = recordedStep.MainModulePath;
                            }
                            //beginning with version 1.2 the identical strings are stored in
                            // the same resource string info to avoid GUID search
                            ResourceStringInfo resInfo = new ResourceStringInfo(queryIdIndex, phraseToSearch, screenIdType,
                                                                                               screenIdClassName, parametersToGlobalizeName, targetProcessName, moduleName,
                                                                                               resourceFileNames);
                            _globalizationTable.Add(resInfo);
                            nonGlobalizedStringId = resInfo._nonGlobalizedStringId;
                        }

                        // The value is replaced by the GUID and the segment end moves by the
                        // length difference; a 4-character value replaced by the 36-character GUID
                        // moves it by 32.
                        intermediateQueryId = intermediateQueryId.Remove(index, valueLength);
                        intermediateQueryId = intermediateQueryId.Insert(index, nonGlobalizedStringId);
                        endScreenIdIndex = endScreenIdIndex + nonGlobalizedStringId.Length - valueLength;
                    }

                    // The next segment search starts at the end of this one.
                    counter = endScreenIdIndex;
                }
            }
            _originalQueryIds.Add(queryId);
            _intermediateQueryIds.Add(intermediateQueryId);
        }

        /// <summary>
        /// Runs the whole pipeline in the only working order: find keys, generate and name
        /// declarations, mark their end with a fresh GUID, build globalized ids (which need the
        /// final names and the emitted-key list), then splice. The marker lets callers cut off or
        /// remove the declaration block.
        /// </summary>
        internal string GlobalizeCode(string originalCode, string searchDirectory, SearchStrategies searchStrategy, ResourceTypes resourceTypes, out string endOfResKeyCodeMarker)
        {
            FindResourceKeys(searchDirectory, searchStrategy, resourceTypes);
            string resKeyCode = GenerateResKeyCode();

            endOfResKeyCodeMarker = System.Guid.NewGuid().ToString();
            resKeyCode += endOfResKeyCodeMarker;

            CreateGlobalizedQueryIds();

            string finalCode = FinalizeGlobalization(originalCode, resKeyCode);

            SetStatusBarText(this._globalizationStatusStrip, "Ready");

            return finalCode;
        }

        /// <summary>
        /// Empties the entry table and the three query id lists and starts error collection with
        /// "". _resourceKeysList and _allModules are cleared by FindResourceKeys instead.
        /// </summary>
        internal void ClearGlobalizationTables()
        {
            _globalizationTable.Clear();
            _originalQueryIds.Clear();
            _intermediateQueryIds.Clear();
            _globalizedQueryIds.Clear();
            _lastErrorMessages = "";
        }

        internal string LastErrorMessages
        {
            get
            {
                return _lastErrorMessages;
            }
            set
            {
                _lastErrorMessages = value;
            }
        }

        /// <summary>
        /// Builds entries from the first element's query id of each recorded step, skipping steps
        /// whose id carries the "not enough information" error. It then finds keys and generates
        /// declarations, returning a copy of the entry list and the strings left unglobalized
        /// before clearing the shared lists. Indexes are given only to registered steps, so they
        /// stay contiguous.
        /// </summary>
        internal List<ResourceStringInfo> CreateGlobalizationTable(RpfRecordedStepCollection recordedSteps, List<string> parametersToGlobalize, string searchDirectory, SearchStrategies searchStrategy, ResourceTypes resourceTypes, out List<string> nonGlobalizedNames, out string resKeyCode)
        {
            int steps = 0;
            foreach (RecordedStep recordedStep in recordedSteps)
            {
                IRpfElementInfo msaaElementInfo;
                // A null step or one without elements gets an empty placeholder element.
                if ((null != recordedStep) && (recordedStep.MsaaElements.Count > 0))
                {
                    msaaElementInfo = recordedStep.MsaaElements[0];
                }
                else
                {
                    msaaElementInfo = new VoidElementInfo();
                }

                // NUL characters are stripped so they do not end up in parsed values.
                msaaElementInfo.QueryId = msaaElementInfo.QueryId.Replace("\0", "");
                // Do not Globalize if "ERROR: Not enough information to generate QueryId! Use 'Instance = n' to workaround the problem" 
                // is present in the queryid
                if (-1 == msaaElementInfo.QueryId.IndexOf("ERROR: Not enough information to generate QueryId! Use 'Instance = n' to workaround the problem", StringComparison.Ordinal))
                {
                    if (null != recordedStep)
                    {
                        UpdateResourceStringInfoTable(recordedStep, "\"" + msaaElementInfo.QueryId + "\"", steps++, parametersToGlobalize, recordedStep.TargetProcessName,
                                                        recordedStep.LoadedFileNames);
                    }
                    else
                    {
                        UpdateResourceStringInfoTable(recordedStep, "\"" + msaaElementInfo.QueryId + "\"", steps++, parametersToGlobalize, null, null);
                    }
                }
                else
                {
                    continue;
                }
            }

            FindResourceKeys(searchDirectory, searchStrategy, resourceTypes);
            resKeyCode = GenerateResKeyCode();
            List<ResourceStringInfo> globalizationTable = new List<ResourceStringInfo>(_globalizationTable);

            nonGlobalizedNames = GetNotFoundStrings();

            _globalizationTable.Clear();
            _originalQueryIds.Clear();
            _intermediateQueryIds.Clear();
            _globalizedQueryIds.Clear();

            return globalizationTable;
        }

        /// <summary>
        /// Collects every key of the database's initial directory into _resourceKeysList through
        /// the callback. The build flag is on only around the fetch, so the callback inserts
        /// instead of matching. Only the first directory of a ';'-separated list is used, with a
        /// warning when there are more.
        /// </summary>
        internal void BuildResourceKeyDatabase(ResourceTypes resourceTypes, TextBox searchDirectoryTextBox)
        {
            _resourceKeysList.Clear();
            _resourceKeyDatabase.ClearAllTables();

            LoadResourceManagerBasic();

            uint fetchResourcesSearchTypes = (uint)resourceTypes;
            fetchResourcesSearchTypes += (0x00400000); // App compat fix

            _isBuildingDatabase = true;

            string[] toRemote = _resourceKeyDatabase.InitialDirectory.Split(new char[]{';'});
            if (toRemote.Length > 1)
            {
                ProcessErrorMessages("Multiple directories are not supported at this time.\r\nOnly first directory will be used to generate database",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
            }
            try
            {
                _methodFetchResources.Invoke(this._findResManObject,
                        new object[] { toRemote[0],
                                        fetchResourcesSearchTypes,
                                        "",
                                        null,
                                        searchDirectoryTextBox,
                                        null
                                     }
                           );
            }
            catch (TargetInvocationException e)
            {
                ProcessErrorMessages("Unexpected failure while collecting resource keys for database\r\n\r\nDetails: " + e.ToString(),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly);
            }

            _isBuildingDatabase = false;
        }

        /// <summary>
        /// Compacts the collected keys into the database in two passes, each with its own progress
        /// dialog thread. Pass one drops keys with empty text, .mui files, files under the system
        /// dllcache folder and paths containing '$'. It records each kept key's index under its
        /// text and relative file path and appends the key. Pass two rewrites each stored key to
        /// name index, type code and file index, which ReconstructResKeyFromLocalDatabase reverses.
        /// </summary>
        internal void OptimizeResourceKeyDatabase()
        {
            _resourceKeysList = RemoveDuplicates(_resourceKeysList);

            string dllCacheDir = Environment.SystemDirectory + "\\dllcache";
            dllCacheDir = dllCacheDir.ToLower(CultureInfo.CurrentCulture);
            string initialDir = _resourceKeyDatabase.InitialDirectory.ToLower(CultureInfo.CurrentCulture);

            int i = 0;
            List<int> list;
            string[] strings = null;
            string resKeyName;

            // Waits until the dialog is shown so Invoke calls have a live form; after the loop the
            // form is closed through Invoke and the thread joined.
            Thread progressBarThread = new Thread(new ThreadStart(ShowProgressBarPassOneThread));
            _showProgressBarThreadStarted.Reset();
            progressBarThread.Start();
            _showProgressBarThreadStarted.WaitOne();

            for (int j = 0; j < _resourceKeysList.Count; j++)
            {
                resKeyName = (string)_resourceKeysList[j];
                strings = resKeyName.Split(new char[] { resKeyName[0] });

                bool addToDatabase = true;

                if (0 == strings[1].Length)
                {
                    addToDatabase = false;
                }
                string lowercasedResFileName = strings[3].ToLower(CultureInfo.CurrentCulture);
                if (lowercasedResFileName.EndsWith(".mui", StringComparison.Ordinal))
                {
                    addToDatabase = false;
                }
                if (lowercasedResFileName.StartsWith(dllCacheDir, StringComparison.Ordinal))
                {
                    addToDatabase = false;
                }
                if (lowercasedResFileName.Contains("$"))
                {
                    addToDatabase = false;
                }

                try
                {
                    _buildDatabaseForm.Invoke(new ProgressBarDelegate(_buildDatabaseForm.PerfromProgressBarStep));
                }
                catch (InvalidOperationException)
                {
                    // Control is closing or closed. Progress is not relevant anymore.
                }

                if (addToDatabase)
                {
                    // File paths are stored relative to the lower-cased initial directory, the
                    // same form pass two looks up.
                    string resFilePath = lowercasedResFileName.Replace(initialDir + Path.DirectorySeparatorChar, "");
                    list = (List<int>)_resourceKeyDatabase.NamesTable[strings[1]];
                    if (null == list)
                    {
                        list = new List<int>();
                    }
                    list.Add(i);
                    _resourceKeyDatabase.NamesTable[strings[1]] = list;

                    list = (List<int>)_resourceKeyDatabase.FilesTable[resFilePath];
                    if (null == list)
                    {
                        list = new List<int>();
                    }
                    list.Add(i);
                    _resourceKeyDatabase.FilesTable[resFilePath] = list;

                    _resourceKeyDatabase.ResourceKeys.Add(resKeyName);
                    i++;
                }
                // The list slot is cleared once its key is copied, releasing the string as the
                // pass proceeds.
                _resourceKeysList[j] = null;
            }

            try
            {
                _buildDatabaseForm.Invoke(new ProgressBarDelegate(_buildDatabaseForm.Close));
            }
            catch (InvalidOperationException)
            {
                // Control is closing or closed. Progress is not relevant anymore.
            }
            progressBarThread.Join();

            // Pass two runs only after all keys are in, because the positions of names and files
            // in the tables are final only then.
            progressBarThread = new Thread(new ThreadStart(ShowProgressBarPassTwoThread));
            _showProgressBarThreadStarted.Reset();
            progressBarThread.Start();
            _showProgressBarThreadStarted.WaitOne();

            for (int j = 0; j < _resourceKeyDatabase.ResourceKeys.Count; j++)
            {
                try
                {
                    _buildDatabaseForm.Invoke(new ProgressBarDelegate(_buildDatabaseForm.PerfromProgressBarStep));
                }
                catch (InvalidOperationException)
                {
                    // Control is closing or closed. Progress is not relevant anymore.
                }

                resKeyName = (string)_resourceKeyDatabase.ResourceKeys[j];
                strings = resKeyName.Split(new char[] { resKeyName[0] });
                string resFilePath = strings[3].ToLower(CultureInfo.CurrentCulture).Replace(initialDir + Path.DirectorySeparatorChar, "");

                // Example: ";Open;ManagedString;<initial>\sub\a.dll;..." becomes ";12;g;3;...",
                // with 12 and 3 the positions of the name and file in their tables.
                resKeyName = resKeyName.Replace(resKeyName[0] + strings[1] + resKeyName[0],
                                            resKeyName[0] + _resourceKeyDatabase.NamesTable.IndexOfKey(strings[1]).ToString(CultureInfo.CurrentCulture)
                                            + resKeyName[0]);
                resKeyName = resKeyName.Replace(resKeyName[0] + strings[3] + resKeyName[0],
                                            resKeyName[0] + _resourceKeyDatabase.FilesTable.IndexOfKey(resFilePath).ToString(CultureInfo.CurrentCulture)
                                            + resKeyName[0]);
                for (int k = 0; k < _resourceTypesTable.Length; k++)
                {
                    if (_resourceTypesTable[k][0] == strings[2])
                    {
                        resKeyName = resKeyName.Replace(resKeyName[0] + strings[2] + resKeyName[0],
                                                resKeyName[0] + _resourceTypesTable[k][1] + resKeyName[0]);
                        break;
                    }
                }
                _resourceKeyDatabase.ResourceKeys[j] = resKeyName;
            }

            try
            {
                _buildDatabaseForm.Invoke(new ProgressBarDelegate(_buildDatabaseForm.Close));
            }
            catch (InvalidOperationException)
            {
                // Control is closing or closed. Progress is not relevant anymore.
            }
            progressBarThread.Join();
        }

        /// <summary>
        /// Runs on its own thread; ShowDialog blocks that thread in the form's message loop until
        /// the optimizer closes it through Invoke. Shown signals the waiting optimizer.
        /// </summary>
        internal void ShowProgressBarPassOneThread()
        {
            _buildDatabaseForm = new BuildDatabaseForm();
            _buildDatabaseForm.Text = "Optimizing Database - Pass One (Of Two) ...";
            _buildDatabaseForm.InitProgressBar(_resourceKeysList.Count);
            _buildDatabaseForm.Shown += delegate { _showProgressBarThreadStarted.Set(); };
            _buildDatabaseForm.ShowDialog();
        }

        /// <summary>
        /// Same handshake for pass two, sized by the number of stored keys.
        /// </summary>
        internal void ShowProgressBarPassTwoThread()
        {
            _buildDatabaseForm = new BuildDatabaseForm();
            _buildDatabaseForm.Text = "Optimizing Database - Pass Two (Of Two) ...";
            _buildDatabaseForm.InitProgressBar(_resourceKeyDatabase.ResourceKeys.Count);
            _buildDatabaseForm.Shown += delegate { _showProgressBarThreadStarted.Set(); };
            _buildDatabaseForm.ShowDialog();
        }

        /// <summary>
        /// Writes a Root element holding TargetProcess Name, MainModule Path and one LoadedFile
        /// Name per module; ReadModulesInfoFromFile reads this layout back.
        /// </summary>
        internal static void WriteModulesInfoToFile(string fileName, List<string> loadedModules, string targetProcessName, string mainModulePath)
        {
            XmlTextWriter writer = new XmlTextWriter(fileName, null);
            try
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteComment("RPF Loaded Modules Info");
                writer.WriteStartElement("Root");

                writer.WriteStartElement("TargetProcess");
                writer.WriteAttributeString("Name", targetProcessName);
                writer.WriteEndElement();
                writer.WriteStartElement("MainModule");
                writer.WriteAttributeString("Path", mainModulePath);
                writer.WriteEndElement();

                foreach (string moduleName in loadedModules)
                {
                    writer.WriteStartElement("LoadedFile");
                    writer.WriteAttributeString("Name", moduleName);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Reads only the first attribute of each element and keeps those matching the layout of
        /// WriteModulesInfoToFile. A missing file yields an empty list and null strings; external
        /// references are not resolved.
        /// </summary>
        internal static void ReadModulesInfoFromFile(string fileName, out List<string> loadedModules, out string targetProcessName, out string mainModulePath)
        {
            loadedModules = new List<string>();
            targetProcessName = null;
            mainModulePath = null;

            XmlTextReader reader = new XmlTextReader(fileName);
            reader.XmlResolver = null;
            try
            {
                if (!File.Exists(fileName))
                {
                    return;
                }
                
                while (reader.Read())
                {
                    if (XmlNodeType.Element == reader.NodeType)
                    {
                        string outerNodeValue = reader.Name;
                        if (reader.HasAttributes)
                        {
                            reader.MoveToNextAttribute();
                            if (outerNodeValue == "TargetProcess" && reader.Name == "Name")
                            {
                                targetProcessName = reader.Value;
                            }
                            else if (outerNodeValue == "MainModule" && reader.Name == "Path")
                            {
                                mainModulePath = reader.Value;
                            }
                            else if (outerNodeValue == "LoadedFile" && reader.Name == "Name")
                            {
                                loadedModules.Add(reader.Value);
                            }
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }


        /// <summary>
        /// Interactive key search that fills a list view. Full paths or relative paths are chosen
        /// by adding one of two flags to the type mask; other rules add neither. Each ';'-separated
        /// directory is searched in turn, and a failure in one is reported with its inner
        /// exception.
        /// </summary>
        internal void SearchResourceKeys(string directory, ResourceTypes resourceTypes, PathGenerationRules pathGenerationRules, string searchString, TextBox searchDirectoryTextBox, ListView listViewOutput)
        {
            if (null == directory || 0 == directory.Length)
            {
                ProcessErrorMessages("Search directory can not be null or empty",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            LoadResourceManagerBasic();

            uint fetchResourcesSearchTypes = (uint)resourceTypes;
            if (PathGenerationRules.Full == pathGenerationRules)
            {
                fetchResourcesSearchTypes += (0x00400000); // App compat fix
            }
            else if (PathGenerationRules.Relative == pathGenerationRules)
            {
                fetchResourcesSearchTypes += (0x00200000); // App compat fix
            }

            string[] toRemote = directory.Split(new char[]{';'});
            foreach (string dir in toRemote)
            {
                try
                {
                    // Sets UseExactPath to true on a newly created extractor when the property
                    // exists.
                    PropertyInfo propertyToChange = _extractorResManType.GetProperty("UseExactPath");

                    if (null != propertyToChange) propertyToChange.SetValue(Activator.CreateInstance(_extractorResManType), true, null);
                    
                    _methodFetchResources.Invoke(this._findResManObject,
                        new object[] { dir,
                                        fetchResourcesSearchTypes,
                                        searchString,
                                        null,
                                        searchDirectoryTextBox,
                                        listViewOutput
                                     }
                           );
                }
                catch (TargetInvocationException e)
                {
                    ProcessErrorMessages("Unexpected failure while searching resource keys\r\n\r\nDetails: " + e.InnerException.ToString(),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                            MessageBoxOptions.DefaultDesktopOnly);

                }
            }
            _isBuildingDatabase = false;
        }

        /// <summary>
        /// Turns the fetcher's EnableSearch property on or off; nothing happens before the fetcher
        /// is loaded or when it has no such property.
        /// </summary>
        internal void EnableFetchResources(bool enable)
        {
            if (null != _findResManType && null != this._findResManObject)
            {
                PropertyInfo propertyToChange = _findResManType.GetProperty("EnableSearch");

                if (null != propertyToChange) propertyToChange.SetValue(this._findResManObject, enable, null);
            }
        }

        /// <summary>
        /// Passed to every fetch call made from FindResourceKeys.
        /// </summary>
        internal TextBox SearchDirectoryTextBox
        {
            set
            {
                this._searchDirectoryTextBox = value;
            }
        }
        /// <summary>
        /// Target of progress text; left null, status updates are skipped.
        /// </summary>
        internal StatusStrip GlobalizationStatusStrip
        {
            set
            {
                this._globalizationStatusStrip = value;
            }
        }

    }
}
