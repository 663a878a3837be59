// Stand-in for the code editor's text, parsing, tagging, adornment, IntelliPrompt and .NET
// reflection types that the workflow plug-in's coded workflow editor names (parts 037, 194, 439):
// the types only, with the members that the plug-in's own classes implement or override. No
// editing engine, parser or classifier runs here.
using System;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;

namespace ActiproSoftware.Text
{
    /// <summary>The document's text at one version.</summary>
    public interface ITextSnapshot
    {
        string Text { get; }

        /// <summary>The document the snapshot was taken of.</summary>
        ITextDocument Document { get; }

        /// <summary>The text with its line endings given as the terminator says.</summary>
        string GetText(LineTerminator lineTerminator);

        /// <summary>The text as it stands.</summary>
        string GetText();

        /// <summary>The range of the whole text.</summary>
        TextSnapshotRange SnapshotRange { get; }

        /// <summary>The offsets of the whole text.</summary>
        TextRange TextRange { get; }

        /// <summary>A reader of the text from the offset.</summary>
        ITextSnapshotReader GetReader(int offset);

        /// <summary>The snapshot's lines, by index.</summary>
        System.Collections.Generic.IReadOnlyList<ITextSnapshotLine> Lines { get; }

        /// <summary>The (zero-based) line and character of an offset.</summary>
        TextPosition OffsetToPosition(int offset);

        /// <summary>The offset of a (zero-based) line and character, clamped to the line and the text.</summary>
        int PositionToOffset(TextPosition position);
    }

    /// <summary>A (zero-based) line and character in a text; the display forms count from one.</summary>
    public struct TextPosition
    {
        public TextPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        /// <summary>A copy of a position given zero-based, or in its one-based display form.</summary>
        public TextPosition(TextPosition position, bool isDisplayPosition = false)
            : this(position.Line, position.Character, isDisplayPosition)
        {
        }

        /// <summary>A position given zero-based, or in its one-based display form.</summary>
        public TextPosition(int line, int character, bool isDisplayPosition)
            : this(isDisplayPosition ? line - 1 : line, isDisplayPosition ? character - 1 : character)
        {
        }

        public int Line { get; }

        public int Character { get; }

        public int DisplayLine => Line + 1;

        public int DisplayCharacter => Character + 1;
    }

    /// <summary>A snapshot of a document's text.</summary>
    public sealed class TextSnapshot : ITextSnapshot
    {
        public TextSnapshot(ITextDocument document, string text)
        {
            Document = document;
            Text = text ?? string.Empty;
        }

        public string Text { get; }

        public ITextDocument Document { get; }

        public string GetText() => Text;

        public TextSnapshotRange SnapshotRange => new TextSnapshotRange(this, 0, Text.Length);

        public TextRange TextRange => new TextRange(0, Text.Length);

        public ITextSnapshotReader GetReader(int offset) => new TextSnapshotReader(Text.Substring(Math.Max(0, Math.Min(offset, Text.Length))));

        private sealed class TextSnapshotReader : ITextSnapshotReader
        {
            public TextSnapshotReader(string text) => BufferReader = new ActiproSoftware.Text.Implementation.StringTextBufferReader(text);

            public ITextBufferReader BufferReader { get; }
        }

        public string GetText(LineTerminator lineTerminator)
        {
            var normalized = Text.Replace("\r\n", "\n");
            return lineTerminator == LineTerminator.CarriageReturnNewline ? normalized.Replace("\n", "\r\n") : normalized;
        }

        public System.Collections.Generic.IReadOnlyList<ITextSnapshotLine> Lines
        {
            get
            {
                var lines = new System.Collections.Generic.List<ITextSnapshotLine>();
                var offset = 0;
                while (true)
                {
                    var line = SnapshotLine.At(Text, offset);
                    lines.Add(line);
                    var endsWithTerminator = line.EndOffsetIncludingLineTerminator > line.EndOffset;
                    if (line.EndOffsetIncludingLineTerminator >= Text.Length && !endsWithTerminator)
                    {
                        break;
                    }

                    offset = line.EndOffsetIncludingLineTerminator;
                }

                return lines;
            }
        }

        public TextPosition OffsetToPosition(int offset)
        {
            var line = SnapshotLine.At(Text, offset);
            return new TextPosition(line.Index, Math.Max(0, Math.Min(offset, Text.Length)) - line.StartOffset);
        }

        public int PositionToOffset(TextPosition position)
        {
            var lines = Lines;
            if (position.Line < 0)
            {
                return 0;
            }

            if (position.Line >= lines.Count)
            {
                return Text.Length;
            }

            var line = lines[position.Line];
            return line.StartOffset + Math.Max(0, Math.Min(position.Character, line.EndOffset - line.StartOffset));
        }
    }

    /// <summary>A line of a snapshot: its (zero-based) index and where it starts and ends.</summary>
    public interface ITextSnapshotLine
    {
        int Index { get; }

        int StartOffset { get; }

        /// <summary>The offset just past the line's last character, before its terminator.</summary>
        int EndOffset { get; }

        /// <summary>The offset just past the line's terminator (the next line's start).</summary>
        int EndOffsetIncludingLineTerminator { get; }

        /// <summary>The line's text, without its terminator.</summary>
        string Text { get; }

        /// <summary>The offset of the line's first character that is no white space (its end if there is none).</summary>
        int FirstNonWhitespaceCharacterOffset { get; }
    }

    public interface ICodeDocument : ITextDocument
    {
        /// <summary>Objects kept with the document (one per kind, such as its tagger).</summary>
        PropertyDictionary Properties { get; }

        /// <summary>What the language's parser made of the text (null until a parser ran).</summary>
        ActiproSoftware.Text.Parsing.IParseData ParseData { get; }

        event EventHandler<TextSnapshotChangingEventArgs> TextChanging;

        event EventHandler<ActiproSoftware.Text.Parsing.ParseDataPropertyChangedEventArgs> ParseDataChanged;
    }

    /// <summary>Objects kept with a document, one per type.</summary>
    public class PropertyDictionary
    {
        private readonly System.Collections.Generic.Dictionary<object, object> _values = new System.Collections.Generic.Dictionary<object, object>();

        /// <summary>The object kept under the key, when there is one of type T.</summary>
        public bool TryGetValue<T>(object key, out T value)
        {
            lock (_values)
            {
                if (_values.TryGetValue(key, out var found) && found is T typed)
                {
                    value = typed;
                    return true;
                }
            }

            value = default;
            return false;
        }

        /// <summary>Makes an object of T when asked for the first time.</summary>
        public class Creator<T> where T : class
        {
            private readonly Func<T> _create;

            public Creator(Func<T> create)
            {
                _create = create;
            }

            internal T Create() => _create();
        }

        /// <summary>The document's one object of T, made by the creator the first time.</summary>
        public T GetOrCreateSingleton<T>(Creator<T> creator) where T : class
        {
            lock (_values)
            {
                if (!_values.TryGetValue(typeof(T), out var value))
                {
                    value = creator.Create();
                    _values[typeof(T)] = value;
                }

                return (T)value;
            }
        }
    }

    public interface IEditorDocument : ICodeDocument
    {
        /// <summary>The file the document was loaded from or saved to (null if none).</summary>
        new string FileName { get; set; }

        /// <summary>The indicators (breakpoints) set on the document's text.</summary>
        ActiproSoftware.Text.Tagging.Implementation.IndicatorManager IndicatorManager { get; }

        bool IsReadOnly { get; set; }

        /// <summary>True when the text changed since it was loaded or saved.</summary>
        bool IsModified { get; set; }

        new ITextSnapshot CurrentSnapshot { get; }

        /// <summary>Loads the file's text; gives the line ending the file uses.</summary>
        LineTerminator LoadFile(string path);

        void SaveFile(string path, LineTerminator lineTerminator);

        /// <summary>Parses the text again with the language's parser (its IParser service), if it has one.</summary>
        void QueueParseRequest();

        /// <summary>A change of the text, made of the edits given to it and applied at once.</summary>
        ITextChange CreateTextChange(string type, object options);

        /// <summary>Replaces the text of the range, as one change.</summary>
        bool ReplaceText(string type, TextRange textRange, string text);

        event EventHandler<TextSnapshotChangedEventArgs> TextChanged;
    }

    /// <summary>A kind of text (keyword, comment, ...) that the editor colours.</summary>
    public interface IClassificationType
    {
        string Key { get; }
    }

    /// <summary>A place in one snapshot of a document's text.</summary>
    public struct TextSnapshotOffset
    {
        public TextSnapshotOffset(ITextSnapshot snapshot, int offset)
        {
            Snapshot = snapshot;
            Offset = offset;
        }

        public ITextSnapshot Snapshot { get; }

        public int Offset { get; }

        /// <summary>The line that holds the offset.</summary>
        public ITextSnapshotLine Line => SnapshotLine.At(Snapshot?.Text ?? string.Empty, Offset);
    }

    /// <summary>A range of one snapshot of a document's text.</summary>
    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
            : this(snapshot, textRange.FirstOffset, textRange.LastOffset)
        {
        }

        public ITextSnapshot Snapshot { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public bool IsZeroLength => StartOffset == EndOffset;

        public string Text => Snapshot?.Text?.Substring(StartOffset, EndOffset - StartOffset) ?? string.Empty;

        public ITextSnapshotLine StartLine => SnapshotLine.At(Snapshot?.Text ?? string.Empty, StartOffset);

        public ITextSnapshotLine EndLine => SnapshotLine.At(Snapshot?.Text ?? string.Empty, EndOffset);

        /// <summary>The line and character where the range starts.</summary>
        public TextPosition StartPosition => new TextPosition(StartLine.Index, StartOffset - StartLine.StartOffset);

        /// <summary>The line and character where the range ends.</summary>
        public TextPosition EndPosition => new TextPosition(EndLine.Index, EndOffset - EndLine.StartOffset);

        /// <summary>A range of no snapshot: one that stands for no range.</summary>
        public static TextSnapshotRange Deleted => default;

        /// <summary>True for a range of no snapshot (such as Deleted).</summary>
        public bool IsDeleted => Snapshot == null;

        public static implicit operator TextRange(TextSnapshotRange range) => new TextRange(range.StartOffset, range.EndOffset);

        /// <summary>True when the offset lies in the range (its end included).</summary>
        public bool IntersectsWith(int offset) => offset >= StartOffset && offset <= EndOffset;

        /// <summary>True when the two ranges share text.</summary>
        public bool OverlapsWith(TextSnapshotRange range) => StartOffset < range.EndOffset && range.StartOffset < EndOffset;

        /// <summary>The range, for later versions of the document's text.</summary>
        public ITextVersionRange ToVersionRange(TextRangeTrackingModes trackingModes) =>
            new ActiproSoftware.Text.Tagging.TextVersionRange(Snapshot?.Document, StartOffset, EndOffset);
    }

    /// <summary>The line of a text that holds an offset, counted over the text's '\n' terminators.</summary>
    internal sealed class SnapshotLine : ITextSnapshotLine
    {
        public int Index { get; private set; }

        public int StartOffset { get; private set; }

        public int EndOffset { get; private set; }

        public int EndOffsetIncludingLineTerminator { get; private set; }

        public string Text { get; private set; }

        public int FirstNonWhitespaceCharacterOffset { get; private set; }

        public static SnapshotLine At(string text, int offset)
        {
            offset = Math.Max(0, Math.Min(offset, text.Length));
            var start = offset == 0 ? 0 : text.LastIndexOf('\n', offset - 1) + 1;
            var index = 0;
            for (var i = 0; i < start; i++)
            {
                if (text[i] == '\n')
                {
                    index++;
                }
            }

            var newline = text.IndexOf('\n', start);
            var endIncludingTerminator = newline < 0 ? text.Length : newline + 1;
            var end = newline < 0 ? text.Length : (newline > start && text[newline - 1] == '\r' ? newline - 1 : newline);
            var lineText = text.Substring(start, end - start);
            var firstNonWhitespace = start + (lineText.Length - lineText.TrimStart().Length);
            return new SnapshotLine { Index = index, StartOffset = start, EndOffset = end, EndOffsetIncludingLineTerminator = endIncludingTerminator, Text = lineText, FirstNonWhitespaceCharacterOffset = firstNonWhitespace };
        }
    }

    /// <summary>The line ending that text is given with.</summary>
    public enum LineTerminator
    {
        CarriageReturnNewline,
        Newline
    }

    public class TextSnapshotChangedEventArgs : EventArgs
    {
    }
}

namespace ActiproSoftware.Text.Utility
{
    public enum OrderPlacement
    {
        Before,
        After
    }

    /// <summary>Where an item goes, relative to the item of the key given.</summary>
    public class Ordering
    {
        public Ordering(string key, OrderPlacement placement)
        {
            Key = key;
            Placement = placement;
        }

        public string Key { get; }

        public OrderPlacement Placement { get; }
    }
}

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>Data attached to a range of text.</summary>
    public interface ITag
    {
    }

    /// <summary>A tag that makes room above or below its line for an adornment.</summary>
    public interface IIntraLineSpacerTag : ITag
    {
        double BottomMargin { get; }

        object Key { get; }

        double TopMargin { get; }
    }

    /// <summary>Gives the tags of type T over a document's text.</summary>
    public interface ITagger<T> where T : ITag
    {
    }

    /// <summary>A tag with the range of text that it covers.</summary>
    public class TagSnapshotRange<T> where T : ITag
    {
        public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag)
        {
            SnapshotRange = snapshotRange;
            Tag = tag;
        }

        public TextSnapshotRange SnapshotRange { get; }

        public T Tag { get; }
    }

    /// <summary>Makes the taggers of a code document.</summary>
    public interface ICodeDocumentTaggerProvider
    {
        ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Base of a provider of one kind of tagger.</summary>
    public abstract class TaggerProviderBase<TTagger>
    {
    }
}

namespace ActiproSoftware.Text.Lexing
{
    /// <summary>One token of a lexed text.</summary>
    public interface IToken
    {
        /// <summary>The token's kind, as the language's token ids number it.</summary>
        int Id { get; }

        /// <summary>The name of the token's kind.</summary>
        string Key { get; }

        /// <summary>Where the token starts (line and character).</summary>
        TextPosition StartPosition { get; }

        /// <summary>Where the token ends (line and character).</summary>
        TextPosition EndPosition { get; }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    /// <summary>A node of a parsed document's syntax tree.</summary>
    public interface IAstNode
    {
        IAstNode Parent { get; }

        /// <summary>The node's child nodes, in text order.</summary>
        System.Collections.Generic.IList<IAstNode> Children { get; }

        bool HasChildren { get; }

        /// <summary>Where the node starts in the text (null when it has no place there).</summary>
        int? StartOffset { get; }

        /// <summary>Where the node ends in the text (null when it has no place there).</summary>
        int? EndOffset { get; }

        /// <summary>The deepest node under this one whose range holds the offset (null if none does).</summary>
        IAstNode FindDescendantNode(int offset);
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    /// <summary>What parsing a .NET document gave.</summary>
    public interface IDotNetParseData : ActiproSoftware.Text.Parsing.IParseData, ActiproSoftware.Text.Parsing.IParseErrorProvider
    {
        /// <summary>The snapshot that was parsed.</summary>
        ITextSnapshot Snapshot { get; }

        /// <summary>The syntax tree's root.</summary>
        ActiproSoftware.Text.Parsing.IAstNode Ast { get; }
    }

    /// <summary>The classification types of .NET code.</summary>
    public interface IDotNetClassificationTypeProvider
    {
        IClassificationType Keyword { get; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Implementation
{
    public class DotNetClassificationTypeProvider : IDotNetClassificationTypeProvider
    {
        private IClassificationType _keyword;

        public IClassificationType Keyword => _keyword ??= new ActiproSoftware.Text.Implementation.ClassificationType("Keyword", "Keyword");

        /// <summary>The styles that the classification types are drawn with.</summary>
        public ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyleRegistry Registry { get; } = new ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyleRegistry();
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Text.Lexing;

    /// <summary>The C# token ids that the plug-in names: the keywords, numbered in one range.</summary>
    public static class CSharpTokenId
    {
        public const int Identifier = 1;
        public const int KeywordBreak = 100;
        public const int KeywordCatch = 101;
        public const int KeywordContinue = 102;
        public const int KeywordFinally = 103;
        public const int KeywordFor = 104;
        public const int KeywordForEach = 105;
        public const int KeywordGoto = 106;
        public const int KeywordIf = 107;
        public const int KeywordIn = 108;
        public const int KeywordReturn = 109;
        public const int KeywordSwitch = 110;
        public const int KeywordThrow = 111;
        public const int KeywordTry = 112;
        public const int KeywordWhile = 113;

        private const int FirstKeyword = 100;
        private const int LastKeyword = 199;

        /// <summary>True for the id of a keyword token.</summary>
        public static bool IsKeywordClassificationType(int id) => id >= FirstKeyword && id <= LastKeyword;
    }

    /// <summary>Tags the tokens of C# code with their classification types.</summary>
    public class CSharpTokenTagger : ActiproSoftware.Text.Tagging.Implementation.TokenTagger
    {
        public CSharpTokenTagger(ICodeDocument document, IDotNetClassificationTypeProvider classificationTypeProvider)
        {
            Document = document;
            ClassificationTypeProvider = classificationTypeProvider;
        }

        public ICodeDocument Document { get; }

        public IDotNetClassificationTypeProvider ClassificationTypeProvider { get; }

        public virtual IClassificationType ClassifyToken(IToken token) => null;
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    using System.Collections.Generic;

    /// <summary>A (possibly generic) qualified type name; ToString gives the full name.</summary>
    public interface IQualifiedName
    {
        /// <summary>The name's identifiers, outermost first (the last one is the type's own simple name).</summary>
        IList<QualifiedNameIdentifier> Identifiers { get; }
    }

    /// <summary>One identifier of a qualified name, with its type arguments.</summary>
    public class QualifiedNameIdentifier
    {
        public QualifiedNameIdentifier(string text, IList<TypeArgumentName> typeArguments = null)
        {
            Text = text;
            TypeArguments = typeArguments ?? new List<TypeArgumentName>();
        }

        public string Text { get; }

        public IList<TypeArgumentName> TypeArguments { get; }

        public bool HasTypeArguments => TypeArguments.Count > 0;

        public override string ToString() => Text;
    }

    /// <summary>A type argument's name, with the element name it has in a tuple (else null).</summary>
    public class TypeArgumentName : IQualifiedName
    {
        public TypeArgumentName(IList<QualifiedNameIdentifier> identifiers, string elementName = null)
        {
            Identifiers = identifiers;
            ElementName = elementName;
        }

        public IList<QualifiedNameIdentifier> Identifiers { get; }

        public string ElementName { get; }

        public override string ToString() => string.Join(".", Identifiers);
    }

    /// <summary>A named thing of the reflection data (a type, a member).</summary>
    public interface IReflectionDefinition
    {
        string Name { get; }
    }

    public interface ITypeReference
    {
        IQualifiedName QualifiedName { get; }

        bool IsGenericType { get; }
    }

    public interface ITypeReferenceCollection : IReadOnlyList<ITypeReference>
    {
    }

    public enum TypeDefinitionKind
    {
        Class,
        Interface,
        Delegate,
        Enum,
        Struct
    }

    public enum TypeMemberAccess
    {
        Public,
        Private,
        Protected,
        ProtectedInternal,
        Internal
    }

    public enum TypeAccess
    {
        Public,
        Private,
        Protected,
        ProtectedInternal,
        Internal
    }

    public enum TypeMemberDefinitionKind
    {
        Constructor,
        Method,
        Property,
        Field,
        Event
    }

    public interface IParameterDefinition
    {
        string Name { get; }

        /// <summary>The parameter's type.</summary>
        ITypeReference Type { get; }

        ITypeReference ParameterType { get; }

        ITypeMemberDefinition DeclaringMember { get; }

        bool IsByReference { get; }

        bool IsOutput { get; }
    }

    public interface IParameterDefinitionCollection : IReadOnlyList<IParameterDefinition>
    {
    }

    /// <summary>A generic type parameter of a member.</summary>
    public interface ITypeParameterDefinition
    {
        string Name { get; }
    }

    public interface ITypeMemberDefinition : IReflectionDefinition
    {
        TypeMemberDefinitionKind Kind { get; }

        /// <summary>Where the member is declared in source (null for a member of a compiled assembly).</summary>
        SourceFileLocation? SourceFileLocation { get; }

        ITypeDefinition DeclaringType { get; }

        TypeMemberAccess Access { get; }

        TypeMemberAccess GetterAccess { get; }

        TypeMemberAccess SetterAccess { get; }

        ITypeReference ReturnType { get; }

        IParameterDefinitionCollection Parameters { get; }

        IReadOnlyList<ITypeParameterDefinition> TypeParameters { get; }

        bool IsAbstract { get; }

        bool IsAsync { get; }

        bool IsExtension { get; }

        bool IsObsolete { get; }

        bool IsReadOnly { get; }

        bool IsStatic { get; }

        bool IsVirtual { get; }

        bool IsWriteOnly { get; }
    }

    public interface ITypeMemberDefinitionCollection : IReadOnlyList<ITypeMemberDefinition>
    {
    }

    /// <summary>Where a type or member is declared in a source file (the offset of its declaration, and its text range when known).</summary>
    public struct SourceFileLocation
    {
        public SourceFileLocation(string sourceFileKey, int offset)
            : this(sourceFileKey, offset, null)
        {
        }

        public SourceFileLocation(string sourceFileKey, int offset, TextRange? textRange)
        {
            SourceFileKey = sourceFileKey;
            Offset = offset;
            TextRange = textRange;
        }

        public string SourceFileKey { get; }

        public int Offset { get; }

        /// <summary>The range of the whole declaration (null when not known).</summary>
        public TextRange? TextRange { get; }
    }

    /// <summary>A using directive of a namespace declaration.</summary>
    public class UsingDirectiveInfo
    {
        public UsingDirectiveInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The namespace declaration that a type's declaration sits in, with its using directives.</summary>
    public class NamespaceDeclarationInfo
    {
        public IList<UsingDirectiveInfo> UsingDirectives { get; } = new List<UsingDirectiveInfo>();
    }

    public interface ITypeDefinition : IReflectionDefinition, ITypeReference
    {
        /// <summary>The full name of the namespace the type is declared in.</summary>
        string Namespace { get; }

        TypeDefinitionKind Kind { get; }

        TypeAccess Access { get; }

        ITypeReferenceCollection BaseTypes { get; }

        ITypeMemberDefinitionCollection Members { get; }

        ITypeDefinition DeclaringType { get; }

        bool IsNested { get; }

        bool IsAbstract { get; }

        bool IsExtension { get; }

        bool IsSealed { get; }

        IList<SourceFileLocation> SourceFileLocations { get; }

        NamespaceDeclarationInfo GetNamespaceDeclaration(SourceFileLocation location);
    }

    /// <summary>A source file that a project assembly's types come from.</summary>
    public interface ISourceFile
    {
        /// <summary>The file's key: its path.</summary>
        string Key { get; }

        IList<ITypeDefinition> TypeDefinitions { get; }
    }

    /// <summary>A compiled assembly that a project assembly references.</summary>
    public interface IBinaryAssembly
    {
        string Name { get; }

        /// <summary>The file the assembly was loaded from (null when it has none).</summary>
        string Location { get; }
    }

    /// <summary>
    /// A project assembly's source files, by key (path). Queued files are added at once with no types:
    /// no parser runs here.
    /// </summary>
    public class SourceFileCollection : IEnumerable<ISourceFile>, ISourceFileCollection
    {
        private readonly Dictionary<string, ISourceFile> _files = new Dictionary<string, ISourceFile>(StringComparer.OrdinalIgnoreCase);

        public int Count
        {
            get
            {
                lock (_files)
                {
                    return _files.Count;
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_files)
            {
                return _files.ContainsKey(key);
            }
        }

        public bool Remove(string key)
        {
            lock (_files)
            {
                return _files.Remove(key);
            }
        }

        public void QueueFile(ISyntaxLanguage language, string key)
        {
            lock (_files)
            {
                _files[key] = new SourceFile(key);
            }
        }

        public IEnumerator<ISourceFile> GetEnumerator()
        {
            lock (_files)
            {
                return new List<ISourceFile>(_files.Values).GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        private sealed class SourceFile : ISourceFile
        {
            public SourceFile(string key)
            {
                Key = key;
            }

            public string Key { get; }

            public IList<ITypeDefinition> TypeDefinitions { get; } = new List<ITypeDefinition>();
        }
    }
}

namespace ActiproSoftware.Windows.Input
{
    public class InputPointerEventArgs : EventArgs
    {
        public InputPointerEventArgs()
        {
        }

        /// <summary>An event of the pointer, over the platform's event that it wraps.</summary>
        public InputPointerEventArgs(EventArgs wrappedEventArgs)
        {
            WrappedEventArgs = wrappedEventArgs;
        }

        /// <summary>The platform's event (such as a MouseEventArgs); null when none.</summary>
        public EventArgs WrappedEventArgs { get; }
    }

    public class InputPointerButtonEventArgs : InputPointerEventArgs
    {
        private readonly System.Windows.Input.MouseButtonEventArgs _mouseArgs;

        public InputPointerButtonEventArgs(System.Windows.Input.MouseButtonEventArgs mouseArgs = null)
        {
            _mouseArgs = mouseArgs;
        }

        /// <summary>True once a handler has dealt with the press.</summary>
        public bool Handled
        {
            get => _mouseArgs?.Handled ?? _handled;
            set
            {
                _handled = value;
                if (_mouseArgs != null)
                {
                    _mouseArgs.Handled = value;
                }
            }
        }

        private bool _handled;

        /// <summary>The pointer's position relative to the element.</summary>
        public Point GetPosition(System.Windows.IInputElement relativeTo) =>
            _mouseArgs?.GetPosition(relativeTo) ?? System.Windows.Input.Mouse.GetPosition(relativeTo);
    }

    public class InputPointerWheelEventArgs : InputPointerEventArgs
    {
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    using ActiproSoftware.Windows.Input;

    /// <summary>A view of an editor's text.</summary>
    public interface ITextView
    {
        SyntaxEditor SyntaxEditor { get; }

        /// <summary>A rectangle of the text area in the editor's coordinates.</summary>
        Rect TransformFromTextArea(Rect rect);
    }

    /// <summary>One view of an editor's document.</summary>
    public interface IEditorView : ITextView
    {

        /// <summary>The element the view is drawn in.</summary>
        UIElement VisualElement { get; }

        ITextSnapshot CurrentSnapshot { get; }

        /// <summary>The height of a line of the view's font.</summary>
        double DefaultLineHeight { get; }

        /// <summary>The size of the area the text is drawn in.</summary>
        Size TextAreaSize { get; }

        /// <summary>The line that holds the caret.</summary>
        ITextViewLine CurrentViewLine { get; }

        /// <summary>The view's selection and caret.</summary>
        IEditorViewSelection Selection { get; }

        /// <summary>Replaces the selected text (inserts at the caret when nothing is selected), as one change.</summary>
        void ReplaceSelectedText(string changeType, string text, Implementation.EditorViewTextChangeOptions options);

        /// <summary>The selected text (empty when nothing is selected).</summary>
        string SelectedText { get; }

        /// <summary>The range of the word at the caret (empty at the caret when it stands on no word).</summary>
        TextRange GetCurrentWordTextRange();

        /// <summary>The word at the caret (empty when it stands on no word).</summary>
        string GetCurrentWordText();

        /// <summary>The offset of a (zero-based) line and character in the view's current snapshot.</summary>
        int PositionToOffset(TextPosition position);

        /// <summary>Where the character at the offset is drawn, in the text area's coordinates.</summary>
        TextBounds GetCharacterBounds(int offset);

        /// <summary>Finds text in the view's document.</summary>
        IEditorViewSearcher Searcher { get; }

        /// <summary>Scrolls the view.</summary>
        IEditorViewScroller Scroller { get; }

        /// <summary>The lines that the view shows now.</summary>
        ITextViewLineCollection VisibleViewLines { get; }

        /// <summary>Raised when the view's margins are destroyed (the view is closed).</summary>
        event EventHandler MarginsDestroyed;

        /// <summary>Gives the view the keyboard focus; false when it could not take it.</summary>
        bool Focus();

        /// <summary>The line that holds the offset.</summary>
        ITextViewLine GetViewLine(int offset);

        /// <summary>The line lineDelta lines after (before, when negative) the given one, clamped to the text.</summary>
        ITextViewLine GetViewLine(ITextViewLine viewLine, int lineDelta);

        /// <summary>The offset where the word at the caret starts.</summary>
        int FindCurrentWordStart();

        /// <summary>The offset where the word at the caret ends.</summary>
        int FindCurrentWordEnd();
    }

    /// <summary>A view's selection: where the caret stands.</summary>
    public interface IEditorViewSelection
    {
        /// <summary>The caret's offset in the view's current snapshot (setting it moves the caret and clears the selection).</summary>
        int CaretOffset { get; set; }

        /// <summary>True when nothing is selected.</summary>
        bool IsZeroLength { get; }

        /// <summary>The caret's (zero-based) line and character.</summary>
        TextPosition CaretPosition { get; set; }

        /// <summary>Where the selection ends (the caret's side).</summary>
        TextPosition LastPosition { get; }

        /// <summary>Clears the selection, keeping the caret where it is.</summary>
        void Collapse();
    }

    internal sealed class EditorViewSelection : IEditorViewSelection
    {
        private readonly SyntaxEditor _editor;

        public EditorViewSelection(SyntaxEditor editor) => _editor = editor;

        public int CaretOffset
        {
            get => _editor.CaretIndex;
            set
            {
                _editor.SelectionLength = 0;
                _editor.CaretIndex = Math.Max(0, Math.Min(value, _editor.Text.Length));
            }
        }

        public bool IsZeroLength => _editor.SelectionLength == 0;

        public TextPosition CaretPosition
        {
            get => _editor.Document.CurrentSnapshot.OffsetToPosition(CaretOffset);
            set => CaretOffset = _editor.Document.CurrentSnapshot.PositionToOffset(value);
        }

        public TextPosition LastPosition => _editor.Document.CurrentSnapshot.OffsetToPosition(_editor.SelectionStart + _editor.SelectionLength);

        public void Collapse()
        {
            var caret = _editor.CaretIndex;
            _editor.SelectionLength = 0;
            _editor.CaretIndex = caret;
        }
    }

    /// <summary>Scrolls a view.</summary>
    public interface IEditorViewScroller
    {
        /// <summary>Scrolls until the caret shows.</summary>
        void ScrollToCaret();

        /// <summary>Scrolls the caret's line to the middle of the view.</summary>
        void ScrollLineToVisibleMiddle();

        /// <summary>Scrolls until the position shows.</summary>
        void ScrollIntoView(TextPosition position);
    }

    /// <summary>The lines a view shows, from the first visible one.</summary>
    public interface ITextViewLineCollection : System.Collections.Generic.IReadOnlyList<ITextViewLine>
    {
        /// <summary>Where the first visible line starts.</summary>
        TextPosition FirstVisiblePosition { get; }
    }

    internal sealed class TextViewLineCollection : System.Collections.ObjectModel.ReadOnlyCollection<ITextViewLine>, ITextViewLineCollection
    {
        public TextViewLineCollection(System.Collections.Generic.IList<ITextViewLine> lines)
            : base(lines)
        {
        }

        public TextPosition FirstVisiblePosition => Count == 0 ? new TextPosition(0, 0) : this[0].StartPosition;
    }

    /// <summary>The editor's one view: the text box itself.</summary>
    internal sealed class EditorView : IEditorView
    {
        public EditorView(SyntaxEditor editor)
        {
            SyntaxEditor = editor;
        }

        public SyntaxEditor SyntaxEditor { get; }

        public UIElement VisualElement => SyntaxEditor;

        public ITextSnapshot CurrentSnapshot => SyntaxEditor.Document.CurrentSnapshot;

        public double DefaultLineHeight => SyntaxEditor.FontSize * SyntaxEditor.FontFamily.LineSpacing;

        public Size TextAreaSize => new Size(SyntaxEditor.ViewportWidth, SyntaxEditor.ViewportHeight);

        public ITextViewLine CurrentViewLine
        {
            get
            {
                var index = Math.Max(0, SyntaxEditor.GetLineIndexFromCharacterIndex(SyntaxEditor.CaretIndex));
                var start = SyntaxEditor.GetCharacterIndexFromLineIndex(index);
                var text = SyntaxEditor.GetLineText(index) ?? string.Empty;
                return new TextViewLine(SyntaxEditor, index, start, start + (text.Length - text.TrimStart().Length));
            }
        }

        public IEditorViewSelection Selection => new EditorViewSelection(SyntaxEditor);

        public void ReplaceSelectedText(string changeType, string text, Implementation.EditorViewTextChangeOptions options)
        {
            var start = SyntaxEditor.SelectionStart;
            SyntaxEditor.SelectedText = text ?? string.Empty;
            SyntaxEditor.CaretIndex = start + (text?.Length ?? 0);
        }

        public string SelectedText => SyntaxEditor.SelectedText ?? string.Empty;

        public TextRange GetCurrentWordTextRange()
        {
            var text = SyntaxEditor.Text ?? string.Empty;
            var caret = Math.Max(0, Math.Min(SyntaxEditor.CaretIndex, text.Length));
            var start = caret;
            while (start > 0 && IsWordCharacter(text[start - 1]))
            {
                start--;
            }

            var end = caret;
            while (end < text.Length && IsWordCharacter(text[end]))
            {
                end++;
            }

            return new TextRange(start, end);
        }

        public string GetCurrentWordText()
        {
            var range = GetCurrentWordTextRange();
            return (SyntaxEditor.Text ?? string.Empty).Substring(range.StartOffset, range.Length);
        }

        private static bool IsWordCharacter(char c) => char.IsLetterOrDigit(c) || c == '_';

        public int FindCurrentWordStart() => GetCurrentWordTextRange().StartOffset;

        public int FindCurrentWordEnd() => GetCurrentWordTextRange().EndOffset;

        public bool Focus() => SyntaxEditor.Focus();

        public ITextViewLine GetViewLine(int offset)
        {
            var text = SyntaxEditor.Text ?? string.Empty;
            var line = SnapshotLine.At(text, offset);
            return new TextViewLine(SyntaxEditor, line.Index, line.StartOffset, line.FirstNonWhitespaceCharacterOffset);
        }

        public ITextViewLine GetViewLine(ITextViewLine viewLine, int lineDelta)
        {
            var lines = CurrentSnapshot.Lines;
            var index = Math.Max(0, Math.Min((viewLine?.Index ?? 0) + lineDelta, lines.Count - 1));
            var line = lines[index];
            return new TextViewLine(SyntaxEditor, line.Index, line.StartOffset, line.FirstNonWhitespaceCharacterOffset);
        }

        public int PositionToOffset(TextPosition position) => CurrentSnapshot.PositionToOffset(position);

        public TextBounds GetCharacterBounds(int offset)
        {
            var rect = SyntaxEditor.GetRectFromCharacterIndex(Math.Max(0, Math.Min(offset, SyntaxEditor.Text.Length)));
            return rect.IsEmpty ? new TextBounds(0, 0, 0, 0) : new TextBounds(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public Rect TransformFromTextArea(Rect rect) => rect;

        public IEditorViewSearcher Searcher => new EditorViewSearcher(this);

        public IEditorViewScroller Scroller => new EditorViewScroller(SyntaxEditor);

        public ITextViewLineCollection VisibleViewLines
        {
            get
            {
                var lines = new System.Collections.Generic.List<ITextViewLine>();
                var first = SyntaxEditor.GetFirstVisibleLineIndex();
                var last = SyntaxEditor.GetLastVisibleLineIndex();
                for (var index = Math.Max(0, first); index >= 0 && index <= last; index++)
                {
                    var start = SyntaxEditor.GetCharacterIndexFromLineIndex(index);
                    var text = SyntaxEditor.GetLineText(index) ?? string.Empty;
                    lines.Add(new TextViewLine(SyntaxEditor, index, start, start + (text.Length - text.TrimStart().Length)));
                }

                return new TextViewLineCollection(lines);
            }
        }

        public event EventHandler MarginsDestroyed;

        internal void RaiseMarginsDestroyed() => MarginsDestroyed?.Invoke(this, EventArgs.Empty);

        private sealed class EditorViewScroller : IEditorViewScroller
        {
            private readonly SyntaxEditor _editor;

            public EditorViewScroller(SyntaxEditor editor) => _editor = editor;

            public void ScrollToCaret() => _editor.ScrollToLine(Math.Max(0, _editor.GetLineIndexFromCharacterIndex(_editor.CaretIndex)));

            public void ScrollLineToVisibleMiddle()
            {
                var line = Math.Max(0, _editor.GetLineIndexFromCharacterIndex(_editor.CaretIndex));
                var first = _editor.GetFirstVisibleLineIndex();
                var last = _editor.GetLastVisibleLineIndex();
                var half = first >= 0 && last >= first ? (last - first) / 2 : 0;
                _editor.ScrollToLine(Math.Max(0, line - half));
                _editor.ScrollToLine(Math.Min(Math.Max(0, _editor.LineCount - 1), line + half));
            }

            public void ScrollIntoView(TextPosition position) => _editor.ScrollToLine(Math.Max(0, Math.Min(position.Line, Math.Max(0, _editor.LineCount - 1))));
        }
    }

    /// <summary>One line of text as a view lays it out.</summary>
    public interface ITextViewLine
    {
        /// <summary>The line's index in the document.</summary>
        int Index { get; }

        int StartOffset { get; }

        /// <summary>The offset of the line's first character that is no white space.</summary>
        int FirstNonWhitespaceOffset { get; }

        /// <summary>The line's text range in the current snapshot.</summary>
        TextSnapshotRange TextRange { get; }

        /// <summary>The room kept above the line's text (for intra-line adornments).</summary>
        double TopMargin { get; }

        /// <summary>Where the character at the offset is drawn, in the view's coordinates.</summary>
        TextBounds GetCharacterBounds(int offset);

        /// <summary>The line and character where the line starts.</summary>
        TextPosition StartPosition { get; }

        /// <summary>The character (in the line) of the line's first character that is no white space.</summary>
        int FirstNonWhitespaceCharacterIndex { get; }

        /// <summary>Where the line's text is drawn, in the view's coordinates.</summary>
        Rect TextBounds { get; }
    }

    /// <summary>A rectangle of drawn text.</summary>
    public struct TextBounds
    {
        public TextBounds(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }

        public Rect Rect => new Rect(Left, Top, Width, Height);
    }

    internal sealed class TextViewLine : ITextViewLine
    {
        private readonly SyntaxEditor _editor;

        public TextViewLine(SyntaxEditor editor, int index, int startOffset, int firstNonWhitespaceOffset)
        {
            _editor = editor;
            Index = index;
            StartOffset = startOffset;
            FirstNonWhitespaceOffset = firstNonWhitespaceOffset;
        }

        public int Index { get; }

        public int StartOffset { get; }

        public int FirstNonWhitespaceOffset { get; }

        public TextSnapshotRange TextRange
        {
            get
            {
                var snapshot = _editor.Document.CurrentSnapshot;
                var line = SnapshotLine.At(snapshot.Text, StartOffset);
                return new TextSnapshotRange(snapshot, line.StartOffset, line.EndOffset);
            }
        }

        /// <summary>The text box keeps no room above its lines.</summary>
        public double TopMargin => 0;

        public TextPosition StartPosition => new TextPosition(Index, 0);

        public int FirstNonWhitespaceCharacterIndex => FirstNonWhitespaceOffset - StartOffset;

        public Rect TextBounds
        {
            get
            {
                var rect = _editor.GetRectFromCharacterIndex(Math.Max(0, Math.Min(StartOffset, _editor.Text.Length)));
                return rect.IsEmpty ? new Rect(0, 0, 0, 0) : new Rect(0, rect.Top, _editor.ViewportWidth, rect.Height);
            }
        }

        public TextBounds GetCharacterBounds(int offset)
        {
            var rect = _editor.GetRectFromCharacterIndex(Math.Max(0, Math.Min(offset, _editor.Text.Length)));
            return rect.IsEmpty ? new TextBounds(0, 0, 0, 0) : new TextBounds(rect.Left, rect.Top, rect.Width, rect.Height);
        }
    }

    /// <summary>What lies under a point of an editor.</summary>
    public enum HitTestResultType
    {
        None,
        ViewTextArea,
        ViewMargin
    }

    /// <summary>A margin of a view (such as the indicator margin).</summary>
    public interface IEditorViewMargin
    {
        string Key { get; }

        Visibility Visibility { get; }
    }

    /// <summary>What a hit test found: the kind of place, its margin (if one) and its line.</summary>
    public interface IHitTestResult
    {
        HitTestResultType Type { get; }

        IEditorViewMargin ViewMargin { get; }

        ITextViewLine ViewLine { get; }

        /// <summary>The snapshot that the test was made on.</summary>
        ITextSnapshot Snapshot { get; }
    }

    internal sealed class HitTestResult : IHitTestResult
    {
        public ITextSnapshot Snapshot { get; set; }

        public HitTestResultType Type { get; set; }

        public IEditorViewMargin ViewMargin { get; set; }

        public ITextViewLine ViewLine { get; set; }
    }

    /// <summary>Told of the pointer's moves and presses over a view; a language registers it as a service.</summary>
    public interface IEditorViewPointerInputEventSink
    {
        void NotifyPointerEntered(IEditorView view, InputPointerEventArgs e);

        void NotifyPointerExited(IEditorView view, InputPointerEventArgs e);

        void NotifyPointerHovered(IEditorView view, InputPointerEventArgs e);

        void NotifyPointerMoved(IEditorView view, InputPointerEventArgs e);

        void NotifyPointerPressed(IEditorView view, InputPointerButtonEventArgs e);

        void NotifyPointerReleased(IEditorView view, InputPointerButtonEventArgs e);

        void NotifyPointerWheel(IEditorView view, InputPointerWheelEventArgs e);
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments
{
    using ActiproSoftware.Text.Utility;

    /// <summary>A layer of a view that adornments are drawn in, ordered among the other layers.</summary>
    public class AdornmentLayerDefinition
    {
        public AdornmentLayerDefinition(string key, Ordering ordering)
        {
            Key = key;
            Ordering = ordering;
        }

        public string Key { get; }

        public Ordering Ordering { get; }
    }

    /// <summary>The view's own adornment layers.</summary>
    public static class AdornmentLayerDefinitions
    {
        public static AdornmentLayerDefinition Highlight { get; } = new AdornmentLayerDefinition("Highlight", null);
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation
{
    /// <summary>Why adornments are added or removed.</summary>
    public enum AdornmentChangeReason
    {
        Other,
        ManagerClosed
    }

    /// <summary>A layer's adornments: elements at their places in the view, by key.</summary>
    public interface IAdornmentLayer
    {
        void AddAdornment(AdornmentChangeReason reason, UIElement element, Point location, object tagKey);

        void RemoveAllAdornments(AdornmentChangeReason reason);
    }

    /// <summary>Keeps the adornments added to it, with their places and keys.</summary>
    public sealed class AdornmentLayer : IAdornmentLayer
    {
        private readonly System.Collections.Generic.List<(UIElement Element, Point Location, object TagKey)> _adornments = new System.Collections.Generic.List<(UIElement, Point, object)>();

        public void AddAdornment(AdornmentChangeReason reason, UIElement element, Point location, object tagKey)
        {
            _adornments.Add((element, location, tagKey));
        }

        public void RemoveAllAdornments(AdornmentChangeReason reason)
        {
            _adornments.Clear();
        }
    }

    /// <summary>
    /// Base of a manager that adds an adornment in the room that a spacer tag makes in a line of
    /// the view, in the layer given.
    /// </summary>
    public abstract class IntraLineAdornmentManagerBase<TView, TTag> where TTag : IIntraLineSpacerTag
    {
        protected IntraLineAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition)
        {
            View = view;
            LayerDefinition = layerDefinition;
        }

        public TView View { get; }

        public AdornmentLayerDefinition LayerDefinition { get; }

        /// <summary>The layer that the manager's adornments are kept in.</summary>
        protected IAdornmentLayer AdornmentLayer { get; } = new AdornmentLayer();

        protected abstract void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<TTag> tagRange);

        protected virtual void OnClosed()
        {
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    using System.Windows.Media;

    /// <summary>A completion list that the editor shows.</summary>
    public interface ICompletionSession
    {
        /// <summary>The list's items, in the order shown.</summary>
        System.Collections.Generic.IList<ICompletionItem> Items { get; }

        /// <summary>The filters the list offers (its tabs, such as one per kind of item).</summary>
        System.Collections.Generic.IList<ICompletionFilter> Filters { get; }

        /// <summary>Sorts the items by their text.</summary>
        void SortItems();

        /// <summary>The view that the session completes in; null before the session opens.</summary>
        IEditorView View { get; }
    }

    /// <summary>Gives an item's image when it is shown.</summary>
    public interface IImageSourceProvider
    {
        ImageSource GetImageSource();
    }

    /// <summary>Gives a quick info tip's content when it is shown.</summary>
    public interface IContentProvider
    {
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>The kinds of text change that the editor records (for its undo history).</summary>
    public static class TextChangeTypes
    {
        public const string Replace = "Replace";

        /// <summary>A change made by the program, not typed by the user.</summary>
        public const string Custom = "Custom";
    }

    /// <summary>How a change moves the offsets of the text after it.</summary>
    public enum TextChangeOffsetDelta
    {
        All,
        SequentialOnly
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>A classification type of its key and description.</summary>
    public class ClassificationType : IClassificationType
    {
        public ClassificationType(string key, string description)
        {
            Key = key;
            Description = description;
        }

        public string Key { get; }

        public string Description { get; }
    }
}

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>A tag with the range of a document version that it covers.</summary>
    public class TagVersionRange<T> where T : ITag
    {
        public TagVersionRange()
        {
        }

        public TagVersionRange(ITextVersionRange versionRange, T tag)
        {
            VersionRange = versionRange;
            Tag = tag;
        }

        public T Tag { get; set; }

        /// <summary>The range of text that the tag covers.</summary>
        public ITextVersionRange VersionRange { get; set; }
    }

    /// <summary>A range of a document's text, translated to later snapshots by its offsets (no edit tracking here).</summary>
    public class TextVersionRange : ITextVersionRange
    {
        public TextVersionRange(ITextDocument document, int startOffset, int endOffset)
        {
            Document = document;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITextDocument Document { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        /// <summary>The range in the snapshot, clamped to its text.</summary>
        public TextSnapshotRange Translate(ITextSnapshot snapshot)
        {
            var length = snapshot?.Text?.Length ?? 0;
            var start = Math.Min(StartOffset, length);
            return new TextSnapshotRange(snapshot, start, Math.Max(start, Math.Min(EndOffset, length)));
        }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>The tag of a breakpoint's indicator in the margin.</summary>
    public class BreakpointIndicatorTag : ITag
    {
        public bool IsEnabled { get; set; }

        /// <summary>Gives the indicator's quick info tip.</summary>
        public ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider ContentProvider { get; set; }
    }

    /// <summary>A document's indicators of one kind, each over a range of its text.</summary>
    public class IndicatorTagCollection<T> where T : ITag
    {
        private readonly System.Collections.Generic.List<TagVersionRange<T>> _items = new System.Collections.Generic.List<TagVersionRange<T>>();

        public int Count => _items.Count;

        /// <summary>Removes the indicator that starts where the range starts, or adds one over it; gives the one added (null when one was removed).</summary>
        public TagVersionRange<T> Toggle(TextSnapshotRange range, T tag)
        {
            var existing = _items.Find(item => item.VersionRange.StartOffset == range.StartOffset);
            if (existing != null)
            {
                _items.Remove(existing);
                return null;
            }

            var added = new TagVersionRange<T> { Tag = tag, VersionRange = new TextVersionRange(range.Snapshot?.Document, range.StartOffset, range.EndOffset) };
            _items.Add(added);
            return added;
        }

        /// <summary>Removes the indicators that match; gives how many were removed.</summary>
        public int RemoveAll(Predicate<TagVersionRange<T>> match) => _items.RemoveAll(match);
    }

    /// <summary>A document's indicators.</summary>
    public class IndicatorManager
    {
        public IndicatorTagCollection<BreakpointIndicatorTag> Breakpoints { get; } = new IndicatorTagCollection<BreakpointIndicatorTag>();
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Ast.Implementation
{
    using ActiproSoftware.Text.Parsing;

    /// <summary>Base of the .NET syntax tree's nodes.</summary>
    public abstract class AstNodeBase : IAstNode
    {
        public IAstNode Parent { get; set; }

        public System.Collections.Generic.IList<IAstNode> Children { get; } = new System.Collections.Generic.List<IAstNode>();

        public bool HasChildren => Children.Count > 0;

        public int? StartOffset { get; set; }

        public int? EndOffset { get; set; }

        public IAstNode FindDescendantNode(int offset)
        {
            foreach (var child in Children)
            {
                if (child.StartOffset <= offset && offset <= child.EndOffset)
                {
                    return child.FindDescendantNode(offset) ?? child;
                }
            }

            return null;
        }
    }

    public class VariableDeclarator : AstNodeBase
    {
        public Expression Initializer { get; set; }
    }

    public class Expression : AstNodeBase { }
    public class AttributeSection : AstNodeBase { }
    public class BlockStatement : AstNodeBase { }
    public class ClassDeclaration : AstNodeBase { }
    public class ConstructorBody : AstNodeBase { }
    public class ConstructorDeclaration : AstNodeBase { }
    public class DelegateDeclaration : AstNodeBase { }
    public class ElseIfSection : AstNodeBase { }
    public class EventBody : AstNodeBase { }
    public class EventDeclaration : AstNodeBase { }
    public class FieldDeclaration : AstNodeBase { }
    public class ForEachStatement : AstNodeBase { }
    public class ForStatement : AstNodeBase { }
    public class IfStatement : AstNodeBase { }
    public class InterfaceBody : AstNodeBase { }
    public class InterfaceDeclaration : AstNodeBase { }
    public class MethodBody : AstNodeBase { }
    public class MethodDeclaration : AstNodeBase { }
    public class NamespaceBody : AstNodeBase { }
    public class NamespaceDeclaration : AstNodeBase { }
    public class OperatorBody : AstNodeBase { }
    public class OperatorDeclaration : AstNodeBase { }
    public class ParameterDeclaration : AstNodeBase { }
    public class PropertyBody : AstNodeBase { }
    public class PropertyDeclaration : AstNodeBase { }
    public class StructureBody : AstNodeBase { }
    public class StructureDeclaration : AstNodeBase { }
    public class SwitchStatement : AstNodeBase { }
    public class UsingDirective : AstNodeBase { }
    public class UsingDirectiveSection : AstNodeBase { }
    public class UsingStatement : AstNodeBase { }
    public class WhileStatement : AstNodeBase { }
}

namespace ActiproSoftware.Text.Languages.JavaScript.Implementation
{
    using ActiproSoftware.Text.Implementation;

    public class JavaScriptSyntaxLanguage : SyntaxLanguage
    {
        public JavaScriptSyntaxLanguage() : base("JavaScript")
        {
        }
    }

    public class JsonSyntaxLanguage : SyntaxLanguage
    {
        public JsonSyntaxLanguage() : base("Json")
        {
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    /// <summary>How a text change made through a view treats the offsets after it.</summary>
    public class EditorViewTextChangeOptions
    {
        public TextChangeOffsetDelta OffsetDelta { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    using System.Windows.Media;

    /// <summary>How text of a classification type is drawn.</summary>
    public class HighlightingStyle
    {
        public HighlightingStyle(Color foreground)
        {
            Foreground = foreground;
        }

        /// <summary>A style with its colours (null: the default), weight, italic (null: the default) and underline.</summary>
        public HighlightingStyle(Color? foreground, Color? background, bool isBold, bool? isItalic, ActiproSoftware.Windows.Controls.Rendering.LineKind underlineKind)
            : this(foreground, background)
        {
            IsBold = isBold;
            IsItalic = isItalic;
            UnderlineKind = underlineKind;
        }

        public bool IsBold { get; }

        public bool? IsItalic { get; }

        public ActiproSoftware.Windows.Controls.Rendering.LineKind UnderlineKind { get; }

        /// <summary>A style that draws a background behind its text.</summary>
        public HighlightingStyle(Color? foreground = null, Color? backColor = null)
        {
            Foreground = foreground ?? default;
            Background = backColor;
        }

        public Color Foreground { get; }

        public Color? Background { get; }

        public Color? BorderColor { get; set; }

        public ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.HighlightingStyleBorderCornerKind BorderCornerKind { get; set; }

        public ActiproSoftware.Windows.Controls.Rendering.LineKind BorderKind { get; set; }
    }

    /// <summary>The styles of classification types, by the type's key.</summary>
    public class HighlightingStyleRegistry
    {
        private readonly System.Collections.Generic.Dictionary<string, HighlightingStyle> _styles = new System.Collections.Generic.Dictionary<string, HighlightingStyle>();

        private readonly System.Collections.Generic.Dictionary<string, ActiproSoftware.Text.IClassificationType> _types = new System.Collections.Generic.Dictionary<string, ActiproSoftware.Text.IClassificationType>();

        /// <summary>Sets the type's style; an existing one is kept unless overwrite is true.</summary>

        public void Register(ActiproSoftware.Text.IClassificationType classificationType, HighlightingStyle style, bool overwrite)
        {
            lock (_styles)
            {
                if (overwrite || !_styles.ContainsKey(classificationType.Key))
                {
                    _styles[classificationType.Key] = style;
                    _types[classificationType.Key] = classificationType;
                }
            }
        }

        /// <summary>Sets the type's style unless it has one.</summary>
        public void Register(ActiproSoftware.Text.IClassificationType classificationType, HighlightingStyle style) => Register(classificationType, style, false);

        /// <summary>The classification type registered under the key (null if none).</summary>
        public ActiproSoftware.Text.IClassificationType GetClassificationType(string key)
        {
            lock (_styles)
            {
                return key != null && _types.TryGetValue(key, out var type) ? type : null;
            }
        }

        /// <summary>The style of the type (null if it has none).</summary>
        public HighlightingStyle this[ActiproSoftware.Text.IClassificationType classificationType]
        {
            get
            {
                lock (_styles)
                {
                    return classificationType != null && _styles.TryGetValue(classificationType.Key, out var style) ? style : null;
                }
            }
        }
    }
}
