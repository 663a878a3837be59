using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Views;

/// <summary>
/// Shows a hint text over an editor view while the view's document is empty: at the top left when
/// <see cref="AlignToTop"/> is set, else centered vertically. The language's adornment manager
/// provider creates one per view.
/// </summary>
public sealed class WatermarkAdornerManager
{
    private readonly IEditorView _view;
    private WatermarkAdorner _adorner;

    public WatermarkAdornerManager(IEditorView view)
    {
        _view = view;
    }

    public bool AlignToTop { get; set; }

    public string Watermark { get; private set; } = string.Empty;

    /// <summary>Sets the hint text (empty hides it) and redraws it.</summary>
    public void SetWatermark(string text)
    {
        Watermark = text ?? string.Empty;
        if (_adorner == null)
        {
            // Without an adorner layer (the view is not in a window yet) nothing is drawn.
            var layer = AdornerLayer.GetAdornerLayer(_view.VisualElement);
            if (layer == null)
            {
                return;
            }

            _adorner = new WatermarkAdorner(this, _view.VisualElement);
            layer.Add(_adorner);
            _view.SyntaxEditor.Document.TextChanged += (_, _) => _adorner.InvalidateVisual();
        }

        _adorner.InvalidateVisual();
    }

    private bool IsDocumentEmpty => string.IsNullOrEmpty(_view.CurrentSnapshot?.Text);

    private sealed class WatermarkAdorner : Adorner
    {
        private readonly WatermarkAdornerManager _manager;

        public WatermarkAdorner(WatermarkAdornerManager manager, UIElement adornedElement) : base(adornedElement)
        {
            _manager = manager;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_manager.Watermark.Length == 0 || !_manager.IsDocumentEmpty)
            {
                return;
            }

            var text = new FormattedText(_manager.Watermark, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Italic, FontWeights.Normal, FontStretches.Normal),
                SystemFonts.MessageFontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            var top = _manager.AlignToTop ? 2 : (AdornedElement.RenderSize.Height - text.Height) / 2;
            drawingContext.DrawText(text, new Point(4, top));
        }
    }
}
