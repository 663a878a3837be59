/*
 * Maps a caret offset in a C# editor document to the lines a breakpoint should cover, then toggles
 * or removes breakpoint indicator tags through the document's indicator manager. ToggleBreakpoint
 * asks GetBreakPointLinesFromOffset for a (start, end) line pair. That method walks the parsed
 * AST: it climbs nested expressions, handles brace lines of block bodies, and redirects
 * declarations to their body line. Any other node must pass IsValidAstSelection before Lines
 * computes its span. The pair (-1, -1) means no breakpoint can be placed. The service holds no
 * state, and every input comes from the document's parse data.
 */
using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using TagVersionRange = ActiproSoftware.Text.Tagging.TagVersionRange<ActiproSoftware.Text.Tagging.Implementation.BreakpointIndicatorTag>;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Debugging
{
    using LocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

    internal class BreakpointDebuggingService : IBreakpointDebuggingService
    {
        private static readonly int NoLine = -1;

        /// <summary>
        /// Returned whenever no breakpoint location exists; ToggleBreakpoint checks each half
        /// against NoLine.
        /// </summary>
        private static readonly (int Start, int End) NoInterval = (NoLine, NoLine);


        /// <summary>
        /// Does nothing when the document has no .NET parse data or no valid line pair. The tag
        /// range runs from the first non-whitespace character of the start line to the end of the
        /// end line, so a statement spread over several lines gets a single breakpoint. Hover
        /// content is attached only when Toggle returns a tag and addIndicator is set.
        /// </summary>
        public void ToggleBreakpoint(IEditorDocument document, TextSnapshotOffset offset, bool isEnabled, bool addIndicator = true)
        {
            if (document.ParseData is not IDotNetParseData parseData)
            {
                return;
            }

            var (startLine, endLine) = GetBreakPointLinesFromOffset(parseData, offset);

            if (startLine == NoLine || endLine == NoLine)
            {
                return;
            }

            // The line indices were computed from the parse snapshot, so that snapshot is used for
            // the range, with the offset's own snapshot as a fallback.
            var snapshot = parseData.Snapshot ?? offset.Snapshot;

            var textRange = new TextSnapshotRange(
                                snapshot,
                                parseData.Snapshot.Lines[startLine].FirstNonWhitespaceCharacterOffset,
                                parseData.Snapshot.Lines[endLine].EndOffset);

            var breakpointTag = new BreakpointIndicatorTag { IsEnabled = isEnabled };
            var tag = document.IndicatorManager.Breakpoints.Toggle(textRange, breakpointTag);

            if (tag != null && addIndicator)
            {
                breakpointTag.ContentProvider = GetContent(tag);
            }
        }

        /// <summary>
        /// Removes each breakpoint whose start offset, translated to the current snapshot, falls
        /// inside the given view line. The result is true only when RemoveAll reports zero
        /// removals.
        /// </summary>
        public bool RemoveBreakpoints(IEditorDocument document, ITextViewLine line)
        {
            return document.IndicatorManager.Breakpoints.RemoveAll(tr =>
            {
                var lineTextRange = line.TextRange;
                return lineTextRange.IntersectsWith(tr.VersionRange.Translate(document.CurrentSnapshot).StartOffset);
            }) == 0;
        }

        private static (int Start, int End) GetBreakPointLinesFromOffset(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset)
        {
            var offset = snapshotOffset.Offset;
            var node = parseData.Ast.FindDescendantNode(offset);

            if (node == null)
            {
                return NoInterval;
            }

            // Climbs to the outermost enclosing expression. For example, a caret on y in x = Foo(y
            // + 1) maps to the whole expression instead of y alone.
            while (node is Expression && node.Parent is Expression)
            {
                node = node.Parent;
            }

            // On a block body, a caret line starting with '{' yields the block's start line, and a
            // line starting with '}' yields its end line. Other lines fall through to the checks
            // below.
            if (node.IsBlockBody())
            {
                var startLine = node.StartLine(parseData);
                var endLine = node.EndLine(parseData);

                if (parseData.Snapshot.Lines[snapshotOffset.Line.Index].Text.Trim().StartsWith("{"))
                {
                    return (startLine, startLine);
                }

                if (parseData.Snapshot.Lines[snapshotOffset.Line.Index].Text.Trim().StartsWith("}"))
                {
                    return (endLine, endLine);
                }
            }

            // Declarations, and anything inside their parameter lists, map to a single body line.
            // That line can be NoLine, which ToggleBreakpoint then rejects.
            if (GetBodyFromDeclaration(node, parseData, out var bodyLine))
            {
                return (bodyLine, bodyLine);
            }

            if (!IsValidAstSelection(parseData, node))
            {
                return NoInterval;
            }

            return Lines(node, parseData);
        }

        /// <summary>
        /// Accepts a node that is not excluded and that either has no children or has at least one
        /// child starting on the node's own first line. A node whose children all begin on later
        /// lines is rejected.
        /// </summary>
        private static bool IsValidAstSelection(IDotNetParseData data, ActiproSoftware.Text.Parsing.IAstNode node)
        {
            if (node.IsExcludedFromBreakpoint())
            {
                return false;
            }

            var hasNoChildren = node.Children == null || node.Children.Count == 0;

            if (hasNoChildren)
            {
                return true;
            }

            var nodeLines = Lines(node, data);

            foreach (var child in node.Children)
            {
                var childLines = Lines(child, data);

                if (nodeLines.Start == childLines.Start)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills the localized format with the tag's display line and character after translating
        /// its range to the current snapshot, so the numbers follow edits made since the tag was
        /// created.
        /// </summary>
        private static IContentProvider GetContent(TagVersionRange tagVersionRange)
        {
            var visibleSnapshotRange = tagVersionRange.VersionRange.Translate(tagVersionRange.VersionRange.Document.CurrentSnapshot);
            return new HtmlContentProvider(string.Format(LocalizationResources.CodedWorkflows_Breakpoint_Indicator,
                visibleSnapshotRange.StartPosition.DisplayLine, visibleSnapshotRange.StartPosition.DisplayCharacter));
        }

        /// <summary>
        /// Returns the start line of the first direct child whose runtime type equals type exactly,
        /// so subclasses don't match. Returns NoLine when no child matches.
        /// </summary>
        private static int GetBodyLine(ActiproSoftware.Text.Parsing.IAstNode node, IDotNetParseData parseData, Type type)
        {
            foreach (var nodeChild in node.Children)
            {
                if (nodeChild.GetType() == type)
                {
                    return nodeChild.StartLine(parseData);
                }
            }

            return NoLine;
        }

        /// <summary>
        /// Converts the node's start and end offsets to snapshot line indices, so both offsets must
        /// have values. For a block body, the end line becomes that of the last leading Expression
        /// child that has an offset. The loop stops at the first child that is not an Expression or
        /// has no offset, so without such a leading child the node's own end line stays.
        /// </summary>
        private static (int Start, int End) Lines(ActiproSoftware.Text.Parsing.IAstNode node, IDotNetParseData data)
        {
            var startLine = data.Snapshot.OffsetToPosition(node.StartOffset.Value).Line;
            var endLine = data.Snapshot.OffsetToPosition(node.EndOffset.Value).Line;

            if (node.IsBlockBody())
            {
                foreach (var child in node.Children)
                {
                    // Skip any other node than Expression
                    if (child is not Expression)
                    {
                        break;
                    }

                    // Some nodes can be not Expression but still inherit from this class (ex: LambdaArrow)
                    if (!child.HasOffset())
                    {
                        break;
                    }

                    // The call is recursive, so a nested block-body child contributes its own
                    // trimmed end line.
                    endLine = Lines(child, data).Item2;
                }
            }

            return (startLine, endLine);
        }

        /// <summary>
        /// Returns true at once when the node's type is a key in Constants.DeclarationNodes; the
        /// key's value is the child type whose start line becomes the body line. Otherwise it walks
        /// up the parents. A declaration ancestor counts only after a ParameterDeclaration has been
        /// passed, so a node in a parameter list maps to its declaration's body, while other nodes
        /// nested in a declaration return false. The walk stops before the root, which is never
        /// tested.
        /// </summary>
        private static bool GetBodyFromDeclaration(ActiproSoftware.Text.Parsing.IAstNode node, IDotNetParseData parseData, out int bodyLine)
        {
            bodyLine = NoLine;

            if (Constants.DeclarationNodes.TryGetValue(node.GetType(), out var type))
            {
                bodyLine = GetBodyLine(node, parseData, type);
                return true;
            }

            var searchBody = false;
            while (node.Parent is not null)
            {
                if (node is ParameterDeclaration)
                {
                    searchBody = true;
                }

                if (searchBody && Constants.DeclarationNodes.TryGetValue(node.GetType(), out type))
                {
                    bodyLine = GetBodyLine(node, parseData, type);
                    return true;
                }

                node = node.Parent;
            }

            return false;
        }
    }
}
