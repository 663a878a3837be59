using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    /// <summary>
    /// Turns an SVG icon (such as an activity's icon from a feed) into a WPF drawing: its paths,
    /// rectangles, circles, ellipses, lines and polygons, filled and stroked with the colours they
    /// or their groups name. Transforms, gradients and text are not drawn.
    /// </summary>
    public static class SvgToDrawingBrush
    {
        public static SvgReader DefaultReader { get; } = new SvgReader();

        /// <summary>The drawing as a frozen image; null for none.</summary>
        public static DrawingImage CleanUpRootGroup(DrawingGroup group)
        {
            if (group == null)
            {
                return null;
            }

            var image = new DrawingImage(group);
            image.Freeze();
            return image;
        }

        public sealed class SvgReader
        {
            /// <summary>The shapes of the SVG document in the stream, in document order.</summary>
            public DrawingGroup Read(Stream stream)
            {
                var root = XDocument.Load(stream).Root;
                var group = new DrawingGroup();
                AddShapes(root, group, "#000000", null);
                return group;
            }

            private static void AddShapes(XElement element, DrawingGroup group, string fill, string stroke)
            {
                fill = Attribute(element, "fill") ?? fill;
                stroke = Attribute(element, "stroke") ?? stroke;
                var geometry = ToGeometry(element);
                if (geometry != null)
                {
                    var pen = ToBrush(stroke) is { } strokeBrush ? new Pen(strokeBrush, Number(Attribute(element, "stroke-width"), 1)) : null;
                    group.Children.Add(new GeometryDrawing(ToBrush(fill), pen, geometry));
                }

                foreach (var child in element.Elements().Where(child => child.Name.LocalName != "defs"))
                {
                    AddShapes(child, group, fill, stroke);
                }
            }

            private static Geometry ToGeometry(XElement element)
            {
                switch (element.Name.LocalName)
                {
                    case "path":
                        var data = Attribute(element, "d");
                        return string.IsNullOrWhiteSpace(data) ? null : Geometry.Parse((Attribute(element, "fill-rule") == "evenodd" ? "F0 " : "F1 ") + data);
                    case "rect":
                        return new RectangleGeometry(new Rect(Number(Attribute(element, "x")), Number(Attribute(element, "y")), Number(Attribute(element, "width")), Number(Attribute(element, "height"))),
                            Number(Attribute(element, "rx")), Number(Attribute(element, "ry") ?? Attribute(element, "rx")));
                    case "circle":
                        var radius = Number(Attribute(element, "r"));
                        return new EllipseGeometry(new Point(Number(Attribute(element, "cx")), Number(Attribute(element, "cy"))), radius, radius);
                    case "ellipse":
                        return new EllipseGeometry(new Point(Number(Attribute(element, "cx")), Number(Attribute(element, "cy"))), Number(Attribute(element, "rx")), Number(Attribute(element, "ry")));
                    case "line":
                        return new LineGeometry(new Point(Number(Attribute(element, "x1")), Number(Attribute(element, "y1"))), new Point(Number(Attribute(element, "x2")), Number(Attribute(element, "y2"))));
                    case "polygon":
                    case "polyline":
                        var points = Attribute(element, "points");
                        return string.IsNullOrWhiteSpace(points) ? null : Geometry.Parse("M" + points + (element.Name.LocalName == "polygon" ? "Z" : string.Empty));
                    default:
                        return null;
                }
            }

            /// <summary>The attribute, or the same property in the element's style; null when it has neither.</summary>
            private static string Attribute(XElement element, string name)
            {
                var value = element.Attribute(name)?.Value;
                if (value != null)
                {
                    return value.Trim();
                }

                return element.Attribute("style")?.Value
                    .Split(';')
                    .Select(declaration => declaration.Split(new[] { ':' }, 2))
                    .Where(pair => pair.Length == 2 && pair[0].Trim() == name)
                    .Select(pair => pair[1].Trim())
                    .LastOrDefault();
            }

            private static Brush ToBrush(string color)
            {
                if (string.IsNullOrEmpty(color) || color == "none" || color.StartsWith("url(", StringComparison.Ordinal))
                {
                    return null;
                }

                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                brush.Freeze();
                return brush;
            }

            private static double Number(string text, double defaultValue = 0)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return defaultValue;
                }

                return double.TryParse(text.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : defaultValue;
            }
        }
    }
}
