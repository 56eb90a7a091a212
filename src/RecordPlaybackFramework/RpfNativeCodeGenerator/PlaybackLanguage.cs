using System.Collections.Generic;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// The words of one playback code format: its file frame, statements and string literals.
    /// The format strings take {0} the element (Find: its QueryId), {1} the action, {2} the arguments;
    /// Declaration, Define and Argument take {0} a name and {1} a value; StringLiteral and Comment {0} a text.
    /// </summary>
    internal class PlaybackLanguage
    {
        #region Words

        internal string Header { get; private set; }
        internal string Body { get; private set; }
        internal string Footer { get; private set; }
        internal string Indent { get; private set; }
        internal string Comment { get; private set; }
        internal string Sleep { get; private set; }
        internal string Declaration { get; private set; }
        internal string Define { get; private set; }
        internal string QueryIdName { get; private set; }
        internal string StringLiteral { get; private set; }
        internal string[] Escapes { get; private set; }
        internal string Find { get; private set; }
        internal string Call { get; private set; }
        internal string FindScreenElement { get; private set; }
        internal string CallScreenElement { get; private set; }
        internal string Argument { get; private set; }
        internal string ArgumentSeparator { get; private set; }

        #endregion

        #region The formats

        private static readonly string[] DoubledQuotes = { "\"", "\"\"" };
        private static readonly string[] Backslashes = { "\\", "\\\\", "\"", "\\\"" };

        private static readonly Dictionary<CodeFormat, PlaybackLanguage> _languages = new Dictionary<CodeFormat, PlaybackLanguage>
        {
            { CodeFormat.CSMsaaPlayback, new PlaybackLanguage
            {
                Header = "using System;\r\nusing System.Threading;\r\nusing MS.RecordPlaybackFramework.Playback;\r\n\r\nclass RecordedSteps\r\n{\r\n\tstatic void Main()\r\n\t{\r\n",
                Body = "", Footer = "\t}\r\n}\r\n", Indent = "\t\t",
                Comment = "// {0}", Sleep = "Thread.Sleep({0});",
                Declaration = "\t\tQueryId {0} = new QueryId({1});", QueryIdName = "qid{0}",
                StringLiteral = "@\"{0}\"", Escapes = DoubledQuotes,
                Find = "Playback.FromPartialQueryId({0})", Call = "Playback.{1}({0}, {2});",
                FindScreenElement = "ScreenElement.FromPartialQueryId({0})", CallScreenElement = "{0}.{1}({2});",
            } },
            { CodeFormat.VBMsaaPlayback, new PlaybackLanguage
            {
                Header = "Imports System\r\nImports System.Threading\r\nImports MS.RecordPlaybackFramework.Playback\r\n\r\nModule RecordedSteps\r\n",
                Body = "\tSub Main()\r\n", Footer = "\tEnd Sub\r\nEnd Module\r\n", Indent = "\t\t",
                Comment = "' {0}", Sleep = "Thread.Sleep({0})",
                Declaration = "\tPrivate {0} As New QueryId({1})", QueryIdName = "qid{0}",
                StringLiteral = "\"{0}\"", Escapes = DoubledQuotes,
                Find = "Playback.FromPartialQueryId({0})", Call = "Playback.{1}({0}, {2})",
                FindScreenElement = "ScreenElement.FromPartialQueryId({0})", CallScreenElement = "{0}.{1}({2})",
            } },
            { CodeFormat.NativeCppMsaaPlayback, new PlaybackLanguage
            {
                Header = "#include <windows.h>\r\n#include \"MsaaPlayback.h\"\r\n\r\n",
                Body = "int wmain()\r\n{\r\n", Footer = "\treturn 0;\r\n}\r\n", Indent = "\t",
                Comment = "// {0}", Sleep = "Sleep({0});",
                Declaration = "\tQueryId {0}({1});", Define = "#define {0} {1}", QueryIdName = "qid{0}",
                StringLiteral = "L\"{0}\"", Escapes = Backslashes,
                Find = "FromPartialQueryId({0})", Call = "{1}({0}, {2});",
                FindScreenElement = "ScreenElement::FromPartialQueryId({0})", CallScreenElement = "{0}->{1}({2});",
            } },
            { CodeFormat.ManagedCppMsaaPlayback, new PlaybackLanguage
            {
                Header = "using namespace System;\r\nusing namespace System::Threading;\r\nusing namespace MS::RecordPlaybackFramework::Playback;\r\n\r\nref class RecordedSteps\r\n{\r\npublic:\r\n\tstatic void Main()\r\n\t{\r\n",
                Body = "",
                Footer = "\t}\r\n};\r\n\r\nint main()\r\n{\r\n\tRecordedSteps::Main();\r\n\treturn 0;\r\n}\r\n", Indent = "\t\t",
                Comment = "// {0}", Sleep = "Thread::Sleep({0});",
                Declaration = "\t\tQueryId^ {0} = gcnew QueryId({1});", QueryIdName = "qid{0}",
                StringLiteral = "\"{0}\"", Escapes = Backslashes,
                Find = "Playback::FromPartialQueryId({0})", Call = "Playback::{1}({0}, {2});",
                FindScreenElement = "ScreenElement::FromPartialQueryId({0})", CallScreenElement = "{0}->{1}({2});",
            } },
            { CodeFormat.VBScriptMsaaPlayback, new PlaybackLanguage
            {
                Header = "Option Explicit\r\nDim Playback, ScreenElement\r\nSet Playback = CreateObject(\"RPF.Playback\")\r\nSet ScreenElement = CreateObject(\"RPF.ScreenElement\")\r\n\r\n",
                Body = "", Footer = "", Indent = "",
                Comment = "' {0}", Sleep = "WScript.Sleep {0}",
                Declaration = "Dim {0} : {0} = {1}", QueryIdName = "qid{0}",
                StringLiteral = "\"{0}\"", Escapes = DoubledQuotes,
                Find = "Playback.FromPartialQueryId({0})", Call = "Playback.{1} {0}, {2}",
                FindScreenElement = "ScreenElement.FromPartialQueryId({0})", CallScreenElement = "{0}.{1} {2}",
            } },
            { CodeFormat.JavaScriptMsaaPlayback, new PlaybackLanguage
            {
                Header = "var Playback = new ActiveXObject(\"RPF.Playback\");\r\nvar ScreenElement = new ActiveXObject(\"RPF.ScreenElement\");\r\n\r\n",
                Body = "", Footer = "", Indent = "",
                Comment = "// {0}", Sleep = "WScript.Sleep({0});",
                Declaration = "var {0} = {1};", QueryIdName = "qid{0}",
                StringLiteral = "\"{0}\"", Escapes = Backslashes,
                Find = "Playback.FromPartialQueryId({0})", Call = "Playback.{1}({0}, {2});",
                FindScreenElement = "ScreenElement.FromPartialQueryId({0})", CallScreenElement = "{0}.{1}({2});",
            } },
            { CodeFormat.PerlScriptMsaaPlayback, new PlaybackLanguage
            {
                Header = "use strict;\r\nuse Win32;\r\nuse Win32::OLE;\r\n\r\nmy $playback = Win32::OLE->new(\"RPF.Playback\");\r\nmy $screenElement = Win32::OLE->new(\"RPF.ScreenElement\");\r\n\r\n",
                Body = "", Footer = "", Indent = "",
                Comment = "# {0}", Sleep = "Win32::Sleep({0});",
                Declaration = "my {0} = {1};", QueryIdName = "$qid{0}",
                StringLiteral = "\"{0}\"", Escapes = new string[] { "\\", "\\\\", "\"", "\\\"", "$", "\\$", "@", "\\@" },
                Find = "$playback->FromPartialQueryId({0})", Call = "$playback->{1}({0}, {2});",
                FindScreenElement = "$screenElement->FromPartialQueryId({0})", CallScreenElement = "{0}->{1}({2});",
            } },
            { CodeFormat.XmlMsaaPlayback, new PlaybackLanguage
            {
                Header = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<RecordedSteps>\r\n",
                Body = "", Footer = "</RecordedSteps>\r\n", Indent = "\t",
                Comment = "<!-- {0} -->", Sleep = "<Sleep Milliseconds=\"{0}\" />",
                Declaration = "\t<QueryId Name=\"{0}\" Value=\"{1}\" />", QueryIdName = "qid{0}",
                StringLiteral = "{0}", Escapes = new string[] { "&", "&amp;", "<", "&lt;", ">", "&gt;", "\"", "&quot;" },
                Find = "QueryId=\"{0}\"", Call = "<Step Action=\"{1}\" {0}{2} />",
                FindScreenElement = "QueryId=\"{0}\"", CallScreenElement = "<Step Action=\"{1}\" {0}{2} />",
                Argument = " {0}=\"{1}\"", ArgumentSeparator = "",
            } },
        };

        #endregion

        /// <summary>
        /// The words of a code format.
        /// </summary>
        internal static PlaybackLanguage Of(CodeFormat codeFormat)
        {
            return _languages[codeFormat];
        }

        /// <summary>
        /// A text as a string literal of the format.
        /// </summary>
        internal string Literal(string text)
        {
            return string.Format(StringLiteral, Escaped(text));
        }

        /// <summary>
        /// A text with the format's escapes, as it stands between the quotes of a literal.
        /// </summary>
        internal string Escaped(string text)
        {
            for (int i = 0; i < Escapes.Length; i += 2)
            {
                text = text.Replace(Escapes[i], Escapes[i + 1]);
            }
            return text;
        }

        private PlaybackLanguage()
        {
            Argument = "{1}";
            ArgumentSeparator = ", ";
        }
    }
}
