// Stand-in for the commercial code editor's editing services: line commenting (the language's commenter and the
// editor's comment commands, and the edit action base of the editor's and the host's commands), language definitions read from their files, adornment managers made per view, the
// view's line metrics and selection replacement, and completion items. Own code, over the text box that stands in
// for the editor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace ActiproSoftware.Text
{
    /// <summary>Comments and uncomments lines of a language's text.</summary>
    public interface ILineCommenter
    {
        string CommentLine(string line);

        string UncommentLine(string line);
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>Comments a line by putting the delimiter before its text.</summary>
    public class LineBasedLineCommenter : ILineCommenter
    {
        public string StartDelimiter { get; set; }

        public string CommentLine(string line)
        {
            if (string.IsNullOrEmpty(StartDelimiter) || string.IsNullOrWhiteSpace(line))
            {
                return line;
            }

            var indent = line.Length - line.TrimStart().Length;
            return line.Substring(0, indent) + StartDelimiter + line.Substring(indent);
        }

        public string UncommentLine(string line)
        {
            if (string.IsNullOrEmpty(StartDelimiter) || line == null)
            {
                return line;
            }

            var indent = line.Length - line.TrimStart().Length;
            return line.Substring(indent).StartsWith(StartDelimiter, StringComparison.Ordinal)
                ? line.Substring(0, indent) + line.Substring(indent + StartDelimiter.Length)
                : line;
        }
    }

    /// <summary>Reads a language definition file (.langdef): the language it names, with a line commenter where it gives one.</summary>
    public class SyntaxLanguageDefinitionSerializer
    {
        public bool UseBuiltInClassificiationTypes { get; set; }

        public ISyntaxLanguage LoadFromStream(Stream stream)
        {
            var root = XDocument.Load(stream).Root ?? throw new InvalidDataException("The language definition is empty.");
            var key = (string)root.Attribute("LanguageKey") ?? (string)root.Attribute("Key") ?? root.Name.LocalName;
            var language = new SyntaxLanguage(key);
            var lineComment = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "LineCommenter");
            var delimiter = (string)lineComment?.Attribute("StartDelimiter");
            if (!string.IsNullOrEmpty(delimiter))
            {
                language.RegisterService<ILineCommenter>(new LineBasedLineCommenter { StartDelimiter = delimiter });
            }

            return language;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    /// <summary>A command of the editor that runs on one of its views (the editor's own and the host's commands):
    /// a routed command, so gestures and menus can carry it; Key names it.</summary>
    public abstract class EditActionBase : RoutedUICommand
    {
        protected EditActionBase(string key)
            : this(key, key)
        {
        }

        protected EditActionBase(string key, string text)
            : base(text, key, typeof(EditActionBase))
        {
            Key = key;
        }

        public string Key { get; }

        public virtual bool CanExecute(IEditorView view) => view != null;

        public abstract void Execute(IEditorView view);

        /// <summary>
        /// A binding of this command for an editor's command bindings: run on an editor, it acts on the
        /// editor's active view.
        /// </summary>
        public CommandBinding CreateCommandBinding()
        {
            return new CommandBinding(
                this,
                (sender, e) =>
                {
                    if (sender is ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor)
                    {
                        Execute(editor.ActiveView);
                        e.Handled = true;
                    }
                },
                (sender, e) =>
                {
                    e.CanExecute = sender is ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor && CanExecute(editor.ActiveView);
                    e.Handled = true;
                });
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

    /// <summary>The editor's own commands.</summary>
    public static class EditorCommands
    {
        public static readonly EditActionBase CommentLines = new LineCommentAction(nameof(CommentLines), "Comment Lines", true);

        public static readonly EditActionBase UncommentLines = new LineCommentAction(nameof(UncommentLines), "Uncomment Lines", false);

        /// <summary>The comment commands as edit actions: run on a view, they act on the view's editor.</summary>
        private sealed class LineCommentAction : EditActionBase
        {
            private readonly bool _comment;

            public LineCommentAction(string key, string text, bool comment)
                : base(key, text)
            {
                _comment = comment;
            }

            public override bool CanExecute(IEditorView view) => view is EditorView editorView && CanApply(editorView.SyntaxEditor);

            public override void Execute(IEditorView view)
            {
                if (view is EditorView editorView)
                {
                    Apply(editorView.SyntaxEditor, _comment);
                }
            }
        }

        /// <summary>Comments (or uncomments) the lines that the editor's selection touches, with its language's commenter.</summary>
        internal static void Register(SyntaxEditor editor)
        {
            editor.CommandBindings.Add(new CommandBinding(CommentLines, (s, e) => Apply(editor, true), (s, e) => e.CanExecute = CanApply(editor)));
            editor.CommandBindings.Add(new CommandBinding(UncommentLines, (s, e) => Apply(editor, false), (s, e) => e.CanExecute = CanApply(editor)));
        }

        private static bool CanApply(SyntaxEditor editor) =>
            !editor.IsReadOnly && editor.Document.Language?.GetService<ILineCommenter>() != null;

        private static void Apply(SyntaxEditor editor, bool comment)
        {
            var commenter = editor.Document.Language?.GetService<ILineCommenter>();
            if (commenter == null || editor.IsReadOnly)
            {
                return;
            }

            var firstLine = editor.GetLineIndexFromCharacterIndex(editor.SelectionStart);
            var lastLine = editor.GetLineIndexFromCharacterIndex(editor.SelectionStart + editor.SelectionLength);
            var lines = editor.Text.Split('\n');
            for (var i = Math.Max(0, firstLine); i <= lastLine && i < lines.Length; i++)
            {
                var hasReturn = lines[i].EndsWith("\r", StringComparison.Ordinal);
                var line = hasReturn ? lines[i].Substring(0, lines[i].Length - 1) : lines[i];
                line = comment ? commenter.CommentLine(line) : commenter.UncommentLine(line);
                lines[i] = hasReturn ? line + "\r" : line;
            }

            editor.Text = string.Join("\n", lines);
        }
    }

}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation
{
    /// <summary>Makes the adornment manager of a view, one per view, with the view handed to its constructor.</summary>
    public class AdornmentManagerProvider<TManager> where TManager : class
    {
        private readonly Type _managerType;
        private readonly ConditionalWeakTable<IEditorView, TManager> _managers = new ConditionalWeakTable<IEditorView, TManager>();

        public AdornmentManagerProvider(Type managerType)
        {
            _managerType = managerType ?? typeof(TManager);
        }

        public TManager GetAdornmentManager(IEditorView view)
        {
            return _managers.GetValue(view, v => (TManager)Activator.CreateInstance(_managerType, v));
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>An item of a completion list: its text, the text that accepting it inserts, and its image.</summary>
    public class CompletionItem : ICompletionItem
    {
        public CompletionItem(string text, IImageSourceProvider imageSourceProvider)
        {
            Text = text;
            ImageSourceProvider = imageSourceProvider;
        }

        public string Text { get; }

        /// <summary>What accepting the item inserts before the caret (its text when none is set).</summary>
        public string AutoCompletePreText { get; set; }

        public IImageSourceProvider ImageSourceProvider { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>The quick info of the indicators (breakpoints) in the margin: a language registers it as a service.</summary>
    public class IndicatorQuickInfoProvider
    {
    }

    /// <summary>A quick info tip's content given as a snippet of HTML-like text.</summary>
    public class HtmlContentProvider : IContentProvider
    {
        public HtmlContentProvider(string htmlSnippet)
        {
        }
    }
}

namespace ActiproSoftware.Windows.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Adds the items at the end, in their order.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>Inserts the items at the index, in their order.</summary>
        public static void InsertRange<T>(this IList<T> list, int index, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Insert(index++, item);
            }
        }
    }
}
