// Stand-in for the code editor's parsing, tagging, margin, rendering and quick info types that the
// coded workflows part (283) names besides the plug-in's (CodeEditorApi.cs): written from that part's
// classes, with the members that they implement, override or call. The taggers keep and give their
// tags for real; no C# parser, lexer or resolver runs here (a parser hands back no parse data).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ActiproSoftware.Text
{
    /// <summary>A range of a document's text that later versions of the text can be asked about.</summary>
    public interface ITextVersionRange
    {
        ITextDocument Document { get; }

        int StartOffset { get; }

        int EndOffset { get; }

        /// <summary>The range in the snapshot, clamped to its text.</summary>
        TextSnapshotRange Translate(ITextSnapshot snapshot);
    }

    /// <summary>How a version range follows the edits made around it.</summary>
    public enum TextRangeTrackingModes
    {
        Preferred
    }

    /// <summary>Raised before a document's text changes.</summary>
    public class TextSnapshotChangingEventArgs : EventArgs
    {
    }

    /// <summary>A (zero-based) range of lines and characters.</summary>
    public struct TextPositionRange
    {
        public TextPositionRange(TextPosition startPosition, TextPosition endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
            : this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter))
        {
        }

        public TextPosition StartPosition { get; }

        public TextPosition EndPosition { get; }

        /// <summary>The start or the end, whichever comes first in the text.</summary>
        public TextPosition FirstPosition =>
            StartPosition.Line < EndPosition.Line || (StartPosition.Line == EndPosition.Line && StartPosition.Character <= EndPosition.Character)
                ? StartPosition
                : EndPosition;

        public bool IsZeroLength => StartPosition.Line == EndPosition.Line && StartPosition.Character == EndPosition.Character;
    }

    /// <summary>Ranges of one snapshot, ordered by where they start.</summary>
    public class NormalizedTextSnapshotRangeCollection : IReadOnlyList<TextSnapshotRange>
    {
        private readonly List<TextSnapshotRange> _ranges;

        public NormalizedTextSnapshotRangeCollection(IEnumerable<TextSnapshotRange> ranges)
        {
            _ranges = ranges.OrderBy(range => range.StartOffset).ThenBy(range => range.EndOffset).ToList();
        }

        public NormalizedTextSnapshotRangeCollection(TextSnapshotRange range)
            : this(new[] { range })
        {
        }

        public int Count => _ranges.Count;

        public TextSnapshotRange this[int index] => _ranges[index];

        /// <summary>The index of the range that starts at the offset, else the complement of the first one that starts after it.</summary>
        public int BinarySearch(TextSnapshotOffset snapshotOffset)
        {
            int low = 0, high = _ranges.Count - 1;
            while (low <= high)
            {
                var middle = low + ((high - low) / 2);
                var start = _ranges[middle].StartOffset;
                if (start == snapshotOffset.Offset)
                {
                    return middle;
                }

                if (start < snapshotOffset.Offset)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }

            return ~low;
        }

        public IEnumerator<TextSnapshotRange> GetEnumerator() => _ranges.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>Reads a text from its start.</summary>
    public interface ITextBufferReader
    {
        /// <summary>The whole text that is read.</summary>
        string Text { get; }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>Reads a string.</summary>
    public class StringTextBufferReader : ITextBufferReader
    {
        public StringTextBufferReader(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }
    }
}

namespace ActiproSoftware.Text.Utility
{
    /// <summary>An object known by a key.</summary>
    public interface IKeyedObject
    {
        string Key { get; }
    }

    /// <summary>Text helpers.</summary>
    public static class StringHelper
    {
        /// <summary>The text's lines, split at each line end (CR LF, LF or CR), without the line ends.</summary>
        public static string[] ConvertTextToLines(string text)
        {
            return (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.None);
        }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    /// <summary>What a parser made of a text.</summary>
    public interface IParseData
    {
    }

    /// <summary>A request to parse one source (a document or a file).</summary>
    public interface IParseRequest
    {
        /// <summary>The source's key: its path.</summary>
        string SourceKey { get; }

        ITextSnapshot Snapshot { get; }
    }

    /// <summary>Parses the text of a request.</summary>
    public interface IParser
    {
        IParseData Parse(IParseRequest request);
    }

    /// <summary>Takes the parse data of the requests that name it.</summary>
    public interface IParseTarget
    {
    }

    /// <summary>Runs queued parse requests.</summary>
    public interface IParseRequestDispatcher
    {
        void QueueRequest(IParseRequest request);
    }

    public enum ParseErrorLevel
    {
        Error
    }

    /// <summary>An error a parser found, with where it lies.</summary>
    public interface IParseError
    {
        ParseErrorLevel Level { get; }

        string Description { get; }

        TextPositionRange PositionRange { get; }
    }

    /// <summary>Raised when a document's parse data changed.</summary>
    public class ParseDataPropertyChangedEventArgs : EventArgs
    {
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    public class ParseError : IParseError
    {
        public ParseError(ParseErrorLevel level, string description, TextPositionRange positionRange)
        {
            Level = level;
            Description = description;
            PositionRange = positionRange;
        }

        public ParseErrorLevel Level { get; }

        public string Description { get; }

        public TextPositionRange PositionRange { get; set; }
    }
}

namespace ActiproSoftware.Text.Parsing.LLParser
{
    /// <summary>Reads a text's tokens; knows the lines of the text it reads.</summary>
    public interface ITokenReader
    {
        TextPosition OffsetToPosition(int offset);
    }
}

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>A tag that gives its text a classification (and so a highlighting style).</summary>
    public interface IClassificationTag : ITag
    {
        IClassificationType ClassificationType { get; }
    }

    /// <summary>A tag that underlines its text with a squiggle.</summary>
    public interface ISquiggleTag : IClassificationTag
    {
    }

    /// <summary>A tag that marks text as unused (drawn faded).</summary>
    public interface IUnusedRegionTag : ITag
    {
    }

    /// <summary>Says which range of a snapshot has new tags.</summary>
    public class TagsChangedEventArgs : EventArgs
    {
        public TagsChangedEventArgs(TextSnapshotRange snapshotRange)
        {
            SnapshotRange = snapshotRange;
        }

        public TextSnapshotRange SnapshotRange { get; }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Base of a tagger of a document: gives the tags over ranges of its text.</summary>
    public abstract class TaggerBase<T> : ITagger<T> where T : ITag
    {
        protected TaggerBase(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
        {
            Key = key;
            Orderings = orderings;
            Document = document;
            IsForLanguage = isForLanguage;
        }

        public string Key { get; }

        public IEnumerable<Ordering> Orderings { get; }

        public ICodeDocument Document { get; }

        /// <summary>True when the language made the tagger (rather than one view).</summary>
        public bool IsForLanguage { get; }

        public bool IsClosed { get; private set; }

        public event EventHandler<TagsChangedEventArgs> TagsChanged;

        public abstract IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);

        /// <summary>Tells the views that the tags of a range changed.</summary>
        protected virtual void OnTagsChanged(TagsChangedEventArgs e) => TagsChanged?.Invoke(this, e);

        public void Close()
        {
            if (!IsClosed)
            {
                IsClosed = true;
                OnClosed();
            }
        }

        protected virtual void OnClosed()
        {
        }
    }

    /// <summary>A tagger that gives the tags added to it, over the ranges they were added for.</summary>
    public class CollectionTagger<T> : TaggerBase<T> where T : ITag
    {
        private readonly List<TagVersionRange<T>> _tags = new List<TagVersionRange<T>>();

        public CollectionTagger(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
            : base(key, orderings, document, isForLanguage)
        {
        }

        public int Count => _tags.Count;

        public void Add(TagVersionRange<T> tagRange)
        {
            _tags.Add(tagRange);
            OnTagsChanged(new TagsChangedEventArgs(tagRange.VersionRange.Translate(Document.CurrentSnapshot)));
        }

        public void Clear()
        {
            if (_tags.Count == 0)
            {
                return;
            }

            _tags.Clear();
            var snapshot = Document.CurrentSnapshot;
            OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(snapshot, 0, snapshot?.Text?.Length ?? 0)));
        }

        public override IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            foreach (var tag in _tags.ToList())
            {
                foreach (var snapshotRange in snapshotRanges)
                {
                    var range = tag.VersionRange.Translate(snapshotRange.Snapshot);
                    if (range.OverlapsWith(snapshotRange))
                    {
                        yield return new TagSnapshotRange<T>(range, tag.Tag);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>Squiggles the errors that the parse data of the document holds.</summary>
    public class ParseErrorTagger : TaggerBase<ISquiggleTag>
    {
        public ParseErrorTagger(ICodeDocument document)
            : base("ParseError", null, document, true)
        {
        }

        public override IEnumerable<TagSnapshotRange<ISquiggleTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            var errors = (Document.ParseData as IParseErrorProvider)?.Errors;
            foreach (var error in errors ?? Enumerable.Empty<IParseError>())
            {
                foreach (var snapshotRange in snapshotRanges)
                {
                    var snapshot = snapshotRange.Snapshot;
                    var range = new TextSnapshotRange(snapshot, snapshot.PositionToOffset(error.PositionRange.StartPosition), snapshot.PositionToOffset(error.PositionRange.EndPosition));
                    if (range.OverlapsWith(snapshotRange))
                    {
                        yield return new TagSnapshotRange<ISquiggleTag>(range, new SquiggleTag(error));
                        break;
                    }
                }
            }
        }

        private sealed class SquiggleTag : ISquiggleTag
        {
            private static readonly IClassificationType SyntaxError = new ActiproSoftware.Text.Implementation.ClassificationType("SyntaxError", "Syntax Error");

            public SquiggleTag(IParseError error) => Error = error;

            public IParseError Error { get; }

            public IClassificationType ClassificationType => SyntaxError;
        }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    /// <summary>Parse data that holds the errors its parser found.</summary>
    public interface IParseErrorProvider
    {
        IEnumerable<IParseError> Errors { get; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    /// <summary>Where in a .NET document a request (quick info, completion) was made.</summary>
    public interface IDotNetContext
    {
        /// <summary>The range of the text the request started on (null when none).</summary>
        TextSnapshotRange? InitializationSnapshotRange { get; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Resolution
{
    /// <summary>A name resolved to a local variable.</summary>
    public interface IVariableResolverResult
    {
    }

    /// <summary>A name resolved to a parameter.</summary>
    public interface IParameterResolverResult
    {
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    /// <summary>A project assembly's source files, by key (path).</summary>
    public interface ISourceFileCollection
    {
        bool Contains(string key);

        void QueueFile(ISyntaxLanguage language, string key);
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

    /// <summary>The C# parser: here only its token reader, which maps the offsets of the text it reads to lines and characters (no tokens are lexed).</summary>
    public class CSharpParser
    {
        public ActiproSoftware.Text.Parsing.LLParser.ITokenReader CreateTokenReader(ITextBufferReader reader) => new TokenReader(reader.Text);

        private sealed class TokenReader : ActiproSoftware.Text.Parsing.LLParser.ITokenReader
        {
            private readonly string _text;

            public TokenReader(string text) => _text = text;

            public TextPosition OffsetToPosition(int offset)
            {
                var line = SnapshotLine.At(_text, offset);
                return new TextPosition(line.Index, Math.Max(0, Math.Min(offset, _text.Length)) - line.StartOffset);
            }
        }
    }

    /// <summary>Shows a C# completion list; a subclass may reorder or drop its items as the session opens.</summary>
    public class CSharpCompletionProvider
    {
        /// <summary>Called before the session shows; false keeps it closed.</summary>
        protected virtual bool OnSessionOpening(ICompletionSession session) => true;
    }

    /// <summary>Shows quick info over C# code; a subclass may give its own content.</summary>
    public class CSharpQuickInfoProvider
    {
        /// <summary>True when the provider follows the pointer (the tip opens on hover, not at the caret).</summary>
        public bool CanTrackPointerInput { get; set; } = true;

        /// <summary>Opens a session for the context (an IDotNetContext); no resolver runs here to give content.</summary>
        protected virtual bool RequestSession(IEditorView view, object context)
        {
            if (!(context is IDotNetContext dotNetContext) || !dotNetContext.InitializationSnapshotRange.HasValue)
            {
                return false;
            }

            var session = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.QuickInfoSession();
            if (!OnSessionOpening(session) || session.Content == null)
            {
                return false;
            }

            session.Open(view, dotNetContext.InitializationSnapshotRange.Value);
            return true;
        }

        /// <summary>Called before a session shows; false keeps it closed.</summary>
        protected virtual bool OnSessionOpening(IQuickInfoSession session) => true;
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>Raised when a view's selection changed.</summary>
    public class EditorViewSelectionEventArgs : EventArgs
    {
        public EditorViewSelectionEventArgs(IEditorView view)
        {
            View = view;
        }

        public IEditorView View { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    /// <summary>A quick info tip over a range of a view's text.</summary>
    public interface IQuickInfoSession
    {
        object Content { get; set; }

        bool IsOpen { get; }

        void Open(IEditorView view, TextSnapshotRange snapshotRange);

        /// <summary>Closes the tip (cancelled: closed without being used).</summary>
        void Close(bool cancelled);
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class QuickInfoSession : IQuickInfoSession
    {
        public object Content { get; set; }

        public bool IsOpen { get; private set; }

        public IEditorView View { get; private set; }

        public TextSnapshotRange? SnapshotRange { get; private set; }

        /// <summary>Where the tip is drawn, in the view's coordinates (null while closed).</summary>
        public Rect? Bounds { get; set; }

        public void Open(IEditorView view, TextSnapshotRange snapshotRange)
        {
            View = view;
            SnapshotRange = snapshotRange;
            IsOpen = true;
        }

        public void Close(bool cancelled)
        {
            IsOpen = false;
            Bounds = null;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Rendering
{
    /// <summary>How a line (an underline or a border) is drawn.</summary>
    public enum LineKind
    {
        None,
        Solid,
        Dot
    }

    /// <summary>What a margin draws on: the bounds it has and the drawing it adds to.</summary>
    public class TextViewDrawContext
    {
        public TextViewDrawContext(DrawingContext drawingContext, Rect bounds)
        {
            DrawingContext = drawingContext;
            Bounds = bounds;
        }

        public DrawingContext DrawingContext { get; }

        public Rect Bounds { get; }

        public void FillRectangle(Rect bounds, Color color) => DrawingContext.DrawRectangle(new SolidColorBrush(color), null, bounds);
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins
{
    /// <summary>Which side of the text area a margin sits on.</summary>
    public enum EditorViewMarginPlacement
    {
        Left
    }

    /// <summary>A view's margins.</summary>
    public interface IEditorViewMarginCollection : IList<IEditorViewMargin>
    {
    }

    /// <summary>Makes the margins of a view (a language registers it as a service).</summary>
    public interface IEditorViewMarginFactory
    {
        IEditorViewMarginCollection CreateMargins(IEditorView view);
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation
{
    public class EditorViewMarginCollection : System.Collections.ObjectModel.Collection<IEditorViewMargin>, IEditorViewMarginCollection
    {
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>A range of offsets: from the first offset to the last (which may come first).</summary>
    public struct TextRange
    {
        public TextRange(int firstOffset, int lastOffset)
        {
            FirstOffset = firstOffset;
            LastOffset = lastOffset;
        }

        public int FirstOffset { get; }

        public int LastOffset { get; }

        public int StartOffset => Math.Min(FirstOffset, LastOffset);

        public int EndOffset => Math.Max(FirstOffset, LastOffset);

        public int Length => EndOffset - StartOffset;

        public bool IsZeroLength => FirstOffset == LastOffset;
    }
}

namespace ActiproSoftware.Text.Searching
{
    /// <summary>How the find text is read: as plain text (regular expressions are not offered here).</summary>
    public interface ISearchPatternProvider
    {
        /// <summary>The regular expression that finds the text.</summary>
        string GetPattern(string findText);
    }

    public static class SearchPatternProviders
    {
        /// <summary>The find text as it is.</summary>
        public static ISearchPatternProvider Normal { get; } = new NormalSearchPatternProvider();

        private sealed class NormalSearchPatternProvider : ISearchPatternProvider
        {
            public string GetPattern(string findText) => System.Text.RegularExpressions.Regex.Escape(findText ?? string.Empty);
        }
    }

    /// <summary>One match of a search.</summary>
    public interface ISearchResult
    {
        TextSnapshotRange FindSnapshotRange { get; }
    }

    /// <summary>The matches of a search.</summary>
    public interface ISearchResultSet
    {
        IReadOnlyList<ISearchResult> Results { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    using System.Text.RegularExpressions;
    using ActiproSoftware.Text.Searching;

    /// <summary>What to find in a view's document.</summary>
    public class EditorSearchOptions
    {
        public string FindText { get; set; }

        public ISearchPatternProvider PatternProvider { get; set; } = SearchPatternProviders.Normal;

        public bool MatchWholeWord { get; set; }

        public bool MatchCase { get; set; }
    }

    /// <summary>Finds text in a view's document.</summary>
    public interface IEditorViewSearcher
    {
        ISearchResultSet FindAll(EditorSearchOptions options);
    }

    internal sealed class EditorViewSearcher : IEditorViewSearcher
    {
        private readonly IEditorView _view;

        public EditorViewSearcher(IEditorView view) => _view = view;

        public ISearchResultSet FindAll(EditorSearchOptions options)
        {
            var results = new List<ISearchResult>();
            if (!string.IsNullOrEmpty(options?.FindText))
            {
                var pattern = (options.PatternProvider ?? SearchPatternProviders.Normal).GetPattern(options.FindText);
                if (options.MatchWholeWord)
                {
                    pattern = $@"\b{pattern}\b";
                }

                var snapshot = _view.CurrentSnapshot;
                var regex = new Regex(pattern, options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
                foreach (Match match in regex.Matches(snapshot.Text))
                {
                    if (match.Length > 0)
                    {
                        results.Add(new SearchResult(new TextSnapshotRange(snapshot, match.Index, match.Index + match.Length)));
                    }
                }
            }

            return new SearchResultSet(results);
        }

        private sealed class SearchResult : ISearchResult
        {
            public SearchResult(TextSnapshotRange range) => FindSnapshotRange = range;

            public TextSnapshotRange FindSnapshotRange { get; }
        }

        private sealed class SearchResultSet : ISearchResultSet
        {
            public SearchResultSet(IReadOnlyList<ISearchResult> results) => Results = results;

            public IReadOnlyList<ISearchResult> Results { get; }
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    /// <summary>How the corners of a highlighted range's border are drawn.</summary>
    public enum HighlightingStyleBorderCornerKind
    {
        Square,
        Rounded
    }

    /// <summary>The highlighting style registry that the editors share.</summary>
    public static class AmbientHighlightingStyleRegistry
    {
        public static ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyleRegistry Instance { get; } =
            new ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyleRegistry();
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Gives a document's one tagger of TTagger (made with the document, kept in its properties).</summary>
    public class CodeDocumentTaggerProvider<TTagger> : TaggerProviderBase<TTagger>, ICodeDocumentTaggerProvider where TTagger : class
    {
        public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag
        {
            if (!typeof(ITagger<T>).IsAssignableFrom(typeof(TTagger)))
            {
                return null;
            }

            var tagger = document.Properties.GetOrCreateSingleton(new PropertyDictionary.Creator<TTagger>(() => (TTagger)Activator.CreateInstance(typeof(TTagger), document)));
            return tagger as ITagger<T>;
        }
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    /// <summary>A request to parse a document's snapshot (or the text a reader reads), for a language and a target.</summary>
    public class ParseRequest : IParseRequest
    {
        public ParseRequest(string sourceKey, ITextSnapshot snapshot)
        {
            SourceKey = sourceKey;
            Snapshot = snapshot;
        }

        public ParseRequest(string sourceKey, ITextBufferReader textBufferReader, ISyntaxLanguage language, IParseTarget parseTarget)
        {
            SourceKey = sourceKey;
            TextBufferReader = textBufferReader;
            Language = language;
            ParseTarget = parseTarget;
        }

        public string SourceKey { get; }

        public ITextSnapshot Snapshot { get; set; }

        public ITextBufferReader TextBufferReader { get; }

        public ISyntaxLanguage Language { get; }

        /// <summary>What takes the parse data (null: the request's document).</summary>
        public IParseTarget ParseTarget { get; }

        /// <summary>The higher, the sooner the request runs among the queued ones.</summary>
        public int Priority { get; set; }
    }

    /// <summary>The dispatcher that the parse requests of documents and files are queued on (none until the program sets one).</summary>
    public static class AmbientParseRequestDispatcherProvider
    {
        public static IParseRequestDispatcher Dispatcher { get; set; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    public static class SyntaxLanguageExtensions
    {
        /// <summary>The language's project assembly (its service; null when it has none).</summary>
        public static IProjectAssembly GetProjectAssembly(this ISyntaxLanguage language) => language?.GetService<IProjectAssembly>();
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>Reads a snapshot's text from an offset.</summary>
    public interface ITextSnapshotReader
    {
        ITextBufferReader BufferReader { get; }
    }

    /// <summary>A change of a document's text: the edits given to it, applied together (the last first, so each edit's offsets stay right).</summary>
    public interface ITextChange
    {
        void ReplaceText(TextRange textRange, string text);

        /// <summary>Applies the edits; false when the document is read-only.</summary>
        bool Apply();
    }
}

namespace ActiproSoftware.Text.Implementation
{
    using ActiproSoftware.Text.Parsing;

    /// <summary>A document of text with no editor (such as one read to be parsed).</summary>
    public class CodeDocument : ICodeDocument
    {
        private string _text = string.Empty;

        public ISyntaxLanguage Language { get; set; }

        public string Text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public string FileName { get; set; }

        public ITextSnapshot CurrentSnapshot => new TextSnapshot(this, _text);

        public PropertyDictionary Properties { get; } = new PropertyDictionary();

        public IParseData ParseData { get; set; }

        public event EventHandler<TextSnapshotChangingEventArgs> TextChanging;

        public event EventHandler<ParseDataPropertyChangedEventArgs> ParseDataChanged;

        public void SetText(string text)
        {
            TextChanging?.Invoke(this, new TextSnapshotChangingEventArgs());
            Text = text;
        }
    }

    /// <summary>The edits of one text change, kept until they are applied to the document's text.</summary>
    internal sealed class TextChange : ITextChange
    {
        private readonly List<(TextRange Range, string Text)> _edits = new List<(TextRange, string)>();
        private readonly Func<string> _getText;
        private readonly Func<string, bool> _setText;

        public TextChange(Func<string> getText, Func<string, bool> setText)
        {
            _getText = getText;
            _setText = setText;
        }

        public void ReplaceText(TextRange textRange, string text) => _edits.Add((textRange, text ?? string.Empty));

        public bool Apply()
        {
            var text = _getText() ?? string.Empty;
            foreach (var edit in _edits.OrderByDescending(e => e.Range.StartOffset))
            {
                var start = Math.Max(0, Math.Min(edit.Range.StartOffset, text.Length));
                var end = Math.Max(start, Math.Min(edit.Range.EndOffset, text.Length));
                text = text.Substring(0, start) + edit.Text + text.Substring(end);
            }

            _edits.Clear();
            return _setText(text);
        }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Tags the tokens of a document with their classification types (no lexer runs here: it gives no tags).</summary>
    public class TokenTagger : ITagger<ITag>, ITagger<IClassificationTag>
    {
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    /// <summary>An item of a completion list.</summary>
    public interface ICompletionItem
    {
        string Text { get; }

        /// <summary>What the item stands for (such as the resolved variable or parameter).</summary>
        object Tag { get; set; }
    }

    /// <summary>A filter of a completion list (one of its tabs).</summary>
    public interface ICompletionFilter
    {
        bool IsActive { get; set; }
    }

    /// <summary>How the typed text is matched with the items.</summary>
    [Flags]
    public enum CompletionMatchOptions
    {
        None = 0,
        IgnoreCase = 1
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>A completion list: its items, filters and how it matches the typed text.</summary>
    public class CompletionSession : ICompletionSession
    {
        public IList<ICompletionItem> Items { get; } = new List<ICompletionItem>();

        public IList<ICompletionFilter> Filters { get; } = new List<ICompletionFilter>();

        public IEditorView View { get; set; }

        public CompletionMatchOptions MatchOptions { get; set; }

        /// <summary>Whether the items that don't match the typed text are hidden.</summary>
        public bool CanFilterUnmatchedItems { get; set; }

        public void SortItems()
        {
            var sorted = Items.OrderBy(item => item.Text, StringComparer.OrdinalIgnoreCase).ToList();
            Items.Clear();
            foreach (var item in sorted)
            {
                Items.Add(item);
            }
        }
    }
}
