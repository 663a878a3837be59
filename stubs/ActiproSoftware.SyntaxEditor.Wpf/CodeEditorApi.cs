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
    }

    public interface ICodeDocument : ITextDocument
    {
    }

    public interface IEditorDocument : ICodeDocument
    {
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

        public ITextSnapshot Snapshot { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public string Text => Snapshot?.Text?.Substring(StartOffset, EndOffset - StartOffset) ?? string.Empty;

        public ITextSnapshotLine StartLine => SnapshotLine.At(Snapshot?.Text ?? string.Empty, StartOffset);

        public ITextSnapshotLine EndLine => SnapshotLine.At(Snapshot?.Text ?? string.Empty, EndOffset);
    }

    /// <summary>The line of a text that holds an offset, counted over the text's '\n' terminators.</summary>
    internal sealed class SnapshotLine : ITextSnapshotLine
    {
        public int Index { get; private set; }

        public int StartOffset { get; private set; }

        public int EndOffset { get; private set; }

        public int EndOffsetIncludingLineTerminator { get; private set; }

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
            return new SnapshotLine { Index = index, StartOffset = start, EndOffset = end, EndOffsetIncludingLineTerminator = endIncludingTerminator };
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
    }
}

namespace ActiproSoftware.Text.Parsing
{
    /// <summary>A node of a parsed document's syntax tree.</summary>
    public interface IAstNode
    {
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    /// <summary>What parsing a .NET document gave.</summary>
    public interface IDotNetParseData
    {
    }

    /// <summary>The classification types of .NET code.</summary>
    public interface IDotNetClassificationTypeProvider
    {
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Implementation
{
    public class DotNetClassificationTypeProvider : IDotNetClassificationTypeProvider
    {
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Text.Lexing;

    /// <summary>Tags the tokens of C# code with their classification types.</summary>
    public class CSharpTokenTagger : ITagger<ITag>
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
    public interface IQualifiedName
    {
    }

    public interface ITypeReference
    {
    }

    public interface ITypeReferenceCollection
    {
    }

    public enum TypeDefinitionKind
    {
        Class,
        Interface
    }

    public enum TypeMemberAccess
    {
        Public,
        Private
    }

    public interface IParameterDefinition
    {
    }

    public interface IParameterDefinitionCollection
    {
    }

    public interface ITypeMemberDefinition
    {
    }

    public interface ITypeMemberDefinitionCollection
    {
    }

    public interface ITypeDefinition
    {
    }

    /// <summary>A source file that a project assembly's types come from.</summary>
    public interface ISourceFile
    {
    }

    /// <summary>A compiled assembly that a project assembly references.</summary>
    public interface IBinaryAssembly
    {
    }
}

namespace ActiproSoftware.Windows.Input
{
    public class InputPointerEventArgs : EventArgs
    {
    }

    public class InputPointerButtonEventArgs : InputPointerEventArgs
    {
    }

    public class InputPointerWheelEventArgs : InputPointerEventArgs
    {
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    using ActiproSoftware.Windows.Input;

    /// <summary>One view of an editor's document.</summary>
    public interface IEditorView
    {
    }

    /// <summary>One line of text as a view lays it out.</summary>
    public interface ITextViewLine
    {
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
        public T Tag { get; set; }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>The tag of a breakpoint's indicator in the margin.</summary>
    public class BreakpointIndicatorTag : ITag
    {
        public bool IsEnabled { get; set; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Ast.Implementation
{
    using ActiproSoftware.Text.Parsing;

    /// <summary>Base of the .NET syntax tree's nodes.</summary>
    public abstract class AstNodeBase : IAstNode
    {
        public IAstNode Parent { get; set; }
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

        public Color Foreground { get; }
    }
}
