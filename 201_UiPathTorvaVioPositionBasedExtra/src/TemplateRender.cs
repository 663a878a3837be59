/*
 * Draws a debug picture of a page for template matching and saves it as a PNG. The page image is
 * laid down through the given transformation, then word polygons, the page centre, template boxes,
 * highlight polygons and the words' bounding box are drawn over it in separate colours. Both
 * Render overloads carry Conditional("DEBUG"), so calls to them are dropped from builds without
 * that symbol. A blank DebugPath turns them into no-ops. Page pixels come from
 * PageContentProvider.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Debugging;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal class TemplateRender
    {
        private const string DebugPath = "";
        /// <summary>
        /// Shared by all instances and incremented once per render, giving each file name in the
        /// process a distinct suffix.
        /// </summary>
        private static int s_globalCount;
        private readonly PageContentProvider _contentProvider;
        private readonly PageTemplate _pageTemplate;

        public TemplateRender(PageTemplate pageTemplate , PageContentProvider contentProvider, string documentId, string formName)
        {
            _pageTemplate = pageTemplate;
            _contentProvider = contentProvider;
            DocumentId = documentId;
            FormName = formName;
        }

        public string DocumentId { get; }
        public string FormName { get; }

        [Conditional("DEBUG")]
        public void Render(TokenizedPage page, string tag, Matrix transformation, Polygon highlight, Rotation imageRotation)
        {
            Render(page, tag, transformation, new[] { highlight }, imageRotation);
        }

        [Conditional("DEBUG")]
        public void Render(TokenizedPage page, string tag, Matrix transformation, Polygon[] highlight, Rotation imageRotation)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
                return;

            if (!Directory.Exists(DebugPath))
            {
                Directory.CreateDirectory(DebugPath);
            }

            var debugFileName = Path.Combine(DebugPath, $"{tag}_{DocumentId}.{FormName}.Page-{page.PageIndex}.{s_globalCount++}.png");
            // Page size is cast to int, so a 612.7-wide page gives a 612-pixel bitmap.
            using var highRes = new Bitmap((int)page.Size.Width, (int)page.Size.Height);
            using var graphics = Graphics.FromImage(highRes);
            using var sourceContent = new MemoryStream();
            _contentProvider.WritePage(page.PageIndex, sourceContent);

            using (var source = new Bitmap(sourceContent))
            {
                source.CorrectOrientation(imageRotation);

                var original = graphics.Transform;
                // The matrix is set only for the image and restored afterwards, so the overlays
                // below place themselves by transforming their own coordinates.
                graphics.Transform = transformation;
                graphics.DrawImage(source, new RectangleF(0, 0, (float)page.Size.Width, (float)page.Size.Height));
                graphics.Transform = original;
            }

            var wordPolygons = page.Sections.SelectMany(s => s.WordGroups)
                                            .SelectMany(w => w.Words)
                                            .Where(w => w.Polygon != null)
                                            .Select(w => w.Polygon.Transform(transformation))
                                            .Where(p => p != null);
            foreach (var polygon in wordPolygons)
                graphics.DrawPolygonWithArrow(new Pen(Color.Blue, 1), polygon.Points);

            // Transforming the page size gives the place the page centre maps to, marked by a
            // 2-pixel circle.
            var center = page.Size.Transform(transformation);
            graphics.DrawEllipse(new Pen(Color.Fuchsia, 2), new RectangleF((float)center.HorizontalCenter - 1, (float)center.VerticalCenter - 1, 2, 2));

            // Template fields and evidence boxes are drawn without the matrix, in stored template
            // coordinates, against which the transformed words can be compared.
            var templateBoxes = _pageTemplate.Fields.Skip(1).Select(f => f.Box)
                                             .Concat(_pageTemplate.Evidence.Select(m => m.Box));
            foreach (var box in templateBoxes)
                graphics.DrawRectangle(new Pen(Color.Green, 1), (float)box.Left, (float)box.Top, (float)box.Width, (float)box.Height);

            foreach (var polygon in highlight)
                graphics.DrawPolygonWithArrow(new Pen(Color.Red, 1), polygon.Points);

            // The aqua rectangle is the bounding box of every word on the page, moved through the
            // same matrix.
            var union = MatchingUtils.Union(page.Sections.SelectMany(wg => wg.WordGroups).ToImmutableArray());
            var transformedUnion = union.Transform(transformation);
            graphics.DrawRectangle(new Pen(Color.Aqua, 1), (float)transformedUnion.Left, (float)transformedUnion.Top, (float)transformedUnion.Width, (float)transformedUnion.Height);

            try
            {
                highRes.Save(debugFileName, ImageFormat.Png);
            }
            catch (Exception e)
            {
                Trace.TraceError("Error saving rendered debug template. Ex: {0}", e);
            }
        }
    }
}
