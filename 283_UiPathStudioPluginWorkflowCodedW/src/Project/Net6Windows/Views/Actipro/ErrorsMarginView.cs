/*
 * Draws a narrow left-hand editor margin with a small red bar beside each visible line that has a
 * .NET parse error. Errors are read on every Draw call from the document's parse data. A parse
 * error's line is mapped to a visible view line by its distance from the first visible line. The
 * margin cannot be focused or tabbed to, sits ahead of the indicator, line-number and selection
 * margins, and catches any drawing exception so it never breaks editor rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.Rendering;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Views.Actipro
{
    public class ErrorsMarginView : Control, IEditorViewMargin
    {
        private const int SizeOfErrorMarker = 9;
        private readonly IEditorView _view;

        static ErrorsMarginView()
        {
            // Overrides the inherited defaults so the margin is skipped by Tab, never takes focus,
            // gets 5 units of padding, and picks up a style keyed to this type.
            IsTabStopProperty.OverrideMetadata(typeof(ErrorsMarginView), new FrameworkPropertyMetadata(false));
            PaddingProperty.OverrideMetadata(typeof(ErrorsMarginView), new FrameworkPropertyMetadata(new Thickness(5)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorsMarginView), new FrameworkPropertyMetadata(typeof(ErrorsMarginView)));
            FocusableProperty.OverrideMetadata(typeof(ErrorsMarginView), new FrameworkPropertyMetadata(false));
        }

        public ErrorsMarginView(IEditorView view)
        {
            _view = view;
            // The margin is never narrower than one error marker's height.
            MinWidth = SizeOfErrorMarker;
          
            _view.MarginsDestroyed += OnViewMarginsDestroyed;
        }

        public string Key => "Custom";

        /// <summary>
        ///   Occurs when the editor's <see cref="IEditorViewMargin">margins</see> are destroyed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> that contains the event data.</param>
        private void OnViewMarginsDestroyed(object sender, EventArgs e)
        {
            // The handler removes itself, so the view no longer holds a reference to this margin
            // once its margins are torn down.
            _view.MarginsDestroyed -= OnViewMarginsDestroyed;
        }

        public void Draw(TextViewDrawContext context)
        {
            try
            {
                if (_view == null || _view.VisibleViewLines.Count == 0)
                {
                    return;
                }

                var bounds = context.Bounds;

                // When parse data is missing or not .NET parse data, the list is null and no
                // markers are drawn.
                var visibleErrors = (_view.SyntaxEditor.Document.ParseData as IDotNetParseData)?.Errors;

                if (_view.VisibleViewLines.Count == 0)
                {
                    return;
                }

                foreach (var error in visibleErrors ?? Enumerable.Empty<IParseError>())
                {
                    var firstVisibleLine = _view.VisibleViewLines.FirstVisiblePosition.Line;
                    // Only errors whose first line is at or after the first visible line and
                    // before the last visible view line's start line get a marker.
                    var lastVisibleLine = _view.VisibleViewLines.Last().StartPosition.Line;
                    // Determine if the marker is on a visible line
                    if (error.PositionRange.FirstPosition.Line < firstVisibleLine
                        || error.PositionRange.FirstPosition.Line >= lastVisibleLine)
                    {
                        continue;
                    }

                    var viewLine = _view.VisibleViewLines[error.PositionRange.FirstPosition.Line - firstVisibleLine];
                    // The bar sits just inside the right padding. Example: bounds.Right 20 and
                    // default padding 5 put x at 15, so the 4-wide bar spans 15 to 19.
                    var x = bounds.Right - Padding.Right;
                    // A 4-unit drop from the line's top edge places the 9-tall bar within the
                    // line's text.
                    var y = bounds.Y + viewLine.TextBounds.Y + 4;
                    var rect = new Rect(new Point(x, y), new Size(4, SizeOfErrorMarker));
                    context.FillRectangle(rect, Colors.Red);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public IEnumerable<Ordering> Orderings => new[]
        {
            new Ordering("Indicator", OrderPlacement.Before),
            new Ordering("Line Number", OrderPlacement.Before),
            new Ordering("Selection", OrderPlacement.Before)
        };

        public EditorViewMarginPlacement Placement => EditorViewMarginPlacement.Left;

        public FrameworkElement VisualElement => this;

        Visibility IEditorViewMargin.Visibility => base.Visibility;
    }
}
