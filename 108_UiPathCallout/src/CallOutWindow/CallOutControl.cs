using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using UiPath.Callout.Interface;

namespace UiPath.Callout.CallOutWindow
{
    /// <summary>
    /// The callout's drawing: a rounded, shadowed bubble with an anchor toward the target, and the
    /// form's content inside it. Sizes are those of the bubble; the canvas adds ControlMargin on
    /// every side, and the anchor point is relative to the bubble's corner.
    /// </summary>
    internal class CallOutControl
    {
        private readonly IFormView _formView;
        private readonly CallOutControlStyle _style;
        private readonly Canvas _canvas = new Canvas();
        private readonly Path _bubble = new Path();
        private Control _content;

        public Point CalloutAnchorPoint { get; set; }
        public CalloutDirection Direction { get; set; } = CalloutDirection.Left;

        public CallOutControl(double width, double height, IFormView formView, CallOutControlStyle style)
        {
            _formView = formView;
            _style = style;
            _bubble.Stroke = new SolidColorBrush(style.BorderColor);
            _bubble.StrokeThickness = style.BorderThickness;
            _bubble.Fill = new SolidColorBrush(style.BackgroundColor);
            _bubble.Effect = new DropShadowEffect
            {
                Color = style.ShadowColor,
                Opacity = style.ShadowOpacity,
                Direction = style.ShadowDirection,
                ShadowDepth = style.ShadowDepth,
                BlurRadius = style.BlurRadius
            };
            _canvas.Children.Add(_bubble);
            CalloutAnchorPoint = new Point(-(double)style.ControlMargin, height / 2 - 2 * style.ControlMargin);
            Resize(width - 2 * style.ControlMargin, height - 2 * style.ControlMargin);
        }

        public Canvas GetUiContent() => _canvas;

        public Canvas Resize(double width, double height)
        {
            double margin = _style.ControlMargin, contentMargin = _style.ContentMargin;
            _canvas.Width = width + 2 * margin;
            _canvas.Height = height + 2 * margin;
            _bubble.Data = BubbleGeometry(width, height);

            var content = _formView.GetUiContent(width - 2 * contentMargin, height - 2 * contentMargin);
            if (!ReferenceEquals(content, _content))
            {
                if (_content != null)
                    _canvas.Children.Remove(_content);
                _content = content;
                _canvas.Children.Add(_content);
            }
            Canvas.SetLeft(_content, margin + contentMargin);
            Canvas.SetTop(_content, margin + contentMargin);
            return _canvas;
        }

        public void SetBackgroundColor(Color color) => _bubble.Fill = new SolidColorBrush(color);

        private Geometry BubbleGeometry(double width, double height)
        {
            double margin = _style.ControlMargin, halfBase = _style.AnchorWidth / 2.0;
            var body = new RectangleGeometry(new Rect(margin, margin, width, height), _style.RadiusX, _style.RadiusY);
            var tip = new Point(CalloutAnchorPoint.X + margin, CalloutAnchorPoint.Y + margin);
            Point baseStart, baseEnd;
            switch (Direction)
            {
                case CalloutDirection.Right:
                    baseStart = new Point(margin + width, tip.Y - halfBase);
                    baseEnd = new Point(margin + width, tip.Y + halfBase);
                    break;
                case CalloutDirection.Up:
                    baseStart = new Point(tip.X - halfBase, margin);
                    baseEnd = new Point(tip.X + halfBase, margin);
                    break;
                case CalloutDirection.Down:
                    baseStart = new Point(tip.X - halfBase, margin + height);
                    baseEnd = new Point(tip.X + halfBase, margin + height);
                    break;
                default:
                    baseStart = new Point(margin, tip.Y - halfBase);
                    baseEnd = new Point(margin, tip.Y + halfBase);
                    break;
            }
            var anchor = new PathGeometry(new[]
            {
                new PathFigure(baseStart, new PathSegment[] { new LineSegment(tip, true), new LineSegment(baseEnd, true) }, true)
            });
            return new CombinedGeometry(GeometryCombineMode.Union, body, anchor);
        }
    }
}
