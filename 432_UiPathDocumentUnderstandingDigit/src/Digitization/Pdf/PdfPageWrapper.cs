/*
 * Wraps one PdfPage for digitization. The constructor converts the crop and media boxes, flattens
 * visible text and combo box form fields into page content, and defers object extraction to Lazy
 * fields. Paths reuse the same extracted object list, and subpath boxes are cached per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Pdf
{
    internal class PdfPageWrapper
    {
        private readonly Lazy<ICollection<PdfPaintedImage>> _paintedImages;

        private readonly Lazy<ICollection<PdfPageObject>> _objects;

        private readonly Lazy<ICollection<PdfPath>> _paths;

        public ICollection<PdfPaintedImage> PaintedImages => _paintedImages.Value;

        public ICollection<PdfPageObject> Objects => _objects.Value;

        public ICollection<PdfPath> Paths => _paths.Value;

        public PdfRectangle CropBox { get; }

        public PdfRectangle MediaBox { get; }

        // Page is exposed for other logic, like OCR. It can be used once Flattern text boxes was done
        public PdfPage Page { get; }

        public double Width => Page.Width;

        public double Height => Page.Height;

        public PdfRotation Rotation => Page.Rotation;

        private readonly Dictionary<PdfSubpath, Box> _subpathBoxes = new Dictionary<PdfSubpath, Box>();

        public PdfPageWrapper(PdfPage page)
        {
            Page = page;
            CropBox = page.CropBox.ToRectangle(page.Height);
            MediaBox = page.MediaBox.ToRectangle(page.Height);

            // Must run after CropBox is set, since it filters on it, and before any object
            // extraction, so flattened fields show up in Objects.
            FlattenControls();

            _paintedImages = new Lazy<ICollection<PdfPaintedImage>>(GetPaintedImages);
            _objects = new Lazy<ICollection<PdfPageObject>>(GetObjects);
            _paths = new Lazy<ICollection<PdfPath>>(GetPaths);
        }

        private ICollection<PdfPaintedImage> GetPaintedImages()
        {
            return Page.GetPaintedImages();
        }

        private ICollection<PdfPageObject> GetObjects()
        {
            // FlattenXObjects makes the content of nested form XObjects appear as ordinary page
            // objects.
            var options = new PdfObjectExtractionOptions { FlattenXObjects = true };
            return Page.GetObjects(options);
        }

        private ICollection<PdfPath> GetPaths()
        {
            // Reads Objects, so asking for Paths first triggers the single object extraction.
            return Objects.OfType<PdfPath>().ToArray();
        }

        public Box GetSubpathBox(PdfPath path, PdfSubpath subpath)
        {
            // Caching by subpath reference means a subpath is bounded once even if asked for
            // repeatedly; the path argument is only used on a cache miss.
            if (!_subpathBoxes.TryGetValue(subpath, out var result))
            {
                result = subpath.GetBox(this, path);
                _subpathBoxes.Add(subpath, result);
            }

            return result;
        }

        private void FlattenControls()
        {
            // Only controls that overlap the crop box, are not hidden and are not check boxes are
            // kept; of those, only text boxes and combo boxes are flattened.
            var controls = Page.Controls.Where(t =>
                CropBox.IntersectsWith(t.BoundingBox) && t.Type != PdfWidgetType.CheckBox && !t.Hidden).ToArray();
            foreach (var textBox in controls.OfType<PdfTextBox>())
            {
                textBox.Flatten();
            }

            foreach (var comboBox in controls.OfType<PdfComboBox>())
            {
                comboBox.Flatten();
            }
        }
    }
}
