/*
 * Builds the overlay boxes for one page of a schema document: value, key and table rectangles of
 * the elements on that page, scaled to the image, clipped to it, and merged when elements share a
 * rectangle. BoundedItems lists the page image item first and then the boxes. Highlight, zoom and
 * containment checks match boxes by element identifier. An image with the rectangles drawn onto it
 * is produced on first request and cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class SchemaDocumentPageViewModel : BaseViewModel
    {
        private readonly IImageDrawingService _imageDrawingService;
        private readonly List<BoundedSchemaItemViewModel> _schemaElementBounds;
        private readonly List<BoundedSchemaItemViewModel> _schemaElementValueBounds;
        private readonly List<BoundedSchemaItemViewModel> _schemaElementKeyBounds;
        private readonly List<BoundedSchemaItemViewModel> _schemaElementTableBounds;
        private readonly ImageInfo _imageInfo;
        private readonly Rectangle _imageRectangle;
        private string? _imageBase64WithBounds;

        public SchemaDocumentPageViewModel(
            Schema schema,
            int pageIndex,
            ImageInfo imageInfo,
            IImageDrawingService imageDrawingService
        )
        {
            _imageInfo = imageInfo;
            // The image is decoded only to read its size; it is disposed when the constructor
            // ends.
            using var img = _imageInfo.Base64.Base64ToImage();
            ImageSize = new Size(img.Width, img.Height);
            _imageRectangle = new Rectangle(0, 0, img.Width, img.Height);
            _imageDrawingService = imageDrawingService;
            var scaleFactor = GetScaleFactor(schema, imageInfo);

            // Elements sharing the same bounds become one box holding all their identifiers, so
            // overlapping elements are drawn once. The intersect test uses the scaled bounds.
            _schemaElementValueBounds = schema.GetAll(element
                    => element.PageIndex == pageIndex
                       && element.Bounds != Rectangle.Empty
                       && element.Bounds.Scale(scaleFactor).IntersectsWith(_imageRectangle))
                .GroupBy(element => element.Bounds)
                .Select(gr => new BoundedSchemaItemViewModel(gr.Key.Scale(scaleFactor), false,
                    gr.Select(x => x.GetIdentifier()))
                )
                .ToList();
            _schemaElementValueBounds = GetBoundsInsideImage(_schemaElementValueBounds);

            // Key rectangles are grouped the same way but created with isKey true, so they take
            // the key highlight color.
            _schemaElementKeyBounds = schema.GetAll(element
                    => element.PageIndex == pageIndex
                       && element.KeyBounds != Rectangle.Empty
                       && element.KeyBounds.Scale(scaleFactor).IntersectsWith(_imageRectangle))
                .GroupBy(element => element.KeyBounds)
                .Select(gr => new BoundedSchemaItemViewModel(gr.Key.Scale(scaleFactor), true,
                    gr.Select(x => x.GetIdentifier()))
                )
                .ToList();
            _schemaElementKeyBounds = GetBoundsInsideImage(_schemaElementKeyBounds);

            // Each table with a non-null, non-empty rectangle overlapping the image becomes one
            // box, tagged with the identifiers of the elements in row 0, so only those elements
            // match the table box.
            _schemaElementTableBounds = schema.GetTablesWithBounds().Where(t =>
                    t.Bounds != null
                    && t.Bounds != Rectangle.Empty
                    && t.Bounds.Value.Scale(scaleFactor).IntersectsWith(_imageRectangle))
                .Select(t => new BoundedSchemaItemViewModel(t.Bounds.Value.Scale(scaleFactor), true,
                    t.GetRow(0).Select(e => e.GetIdentifier()))
                )
                .ToList();
            _schemaElementTableBounds = GetBoundsInsideImage(_schemaElementTableBounds);

            // Key boxes come first, then value boxes, then table boxes.
            _schemaElementBounds = new List<BoundedSchemaItemViewModel>();
            _schemaElementBounds.AddRange(_schemaElementKeyBounds);
            _schemaElementBounds.AddRange(_schemaElementValueBounds);
            _schemaElementBounds.AddRange(_schemaElementTableBounds);

            var allBounds = new List<BoundedItemViewModel> { new BoundedImageViewModel(imageInfo) };
            allBounds.AddRange(_schemaElementBounds);

            BoundedItems = allBounds.ToArray();
        }

        public BoundedItemViewModel[] BoundedItems { get; }

        public Size ImageSize { get; }

        public string GetImageBase64WithBounds()
        {
            // The drawing is made once and cached; value rectangles go as the first set and key
            // plus table rectangles as the second, and later calls return the cached string.
            return
                _imageBase64WithBounds
                ??= _imageDrawingService.DrawElements(_imageInfo.Base64,
                    _schemaElementValueBounds.Select(b => b.Bounds),
                    _schemaElementKeyBounds.Select(b => b.Bounds)
                        .Concat(_schemaElementTableBounds.Select(b => b.Bounds)));
        }

        public bool HasElement(ISchemaElement schemaElement)
        {
            return _schemaElementBounds.Any(e => e.HasSchemaElement(schemaElement.GetIdentifier()));
        }

        public void Highlight(ISchemaElement schemaElement, bool isHighlighted)
        {
            _schemaElementBounds.ForEach(e =>
            {
                if (isHighlighted)
                {
                    // Highlighting an element fades every box that lacks it and brings the
                    // matching boxes into view; clearing marks all boxes highlighted again and
                    // none brought into view.
                    e.IsHighlighted = e.HasSchemaElement(schemaElement.GetIdentifier());
                    e.IsBroughtIntoView = e.IsHighlighted;
                }
                else
                {
                    e.IsHighlighted = true;
                    e.IsBroughtIntoView = false;
                }
            });
        }

        public void ZoomInto(ISchemaElement schemaElement, bool isZoomed)
        {
            // Every box holding the element gets the zoom flag; other boxes keep theirs.
            _schemaElementBounds.Where(e => e.HasSchemaElement(schemaElement.GetIdentifier()))
                .ForEach(p => p.IsZoomed = isZoomed);
        }

        private List<T> GetBoundsInsideImage<T>(IList<T> bounds) where T : BoundedItemViewModel
        {
            // Each box is clipped in place to the image rectangle; for example, bounds
            // (90,10,20,20) on a 100x100 image become (90,10,10,20). A new list of the same boxes
            // is returned.
            bounds.ForEach(b => b.Bounds = Rectangle.Intersect(b.Bounds, _imageRectangle));
            return bounds.ToList();
        }

        private static double GetScaleFactor(Schema schema, ImageInfo imageInfo)
        {
            // File-based detection data takes the image's scale factor; any other detection data
            // uses 1, leaving bounds unchanged.
            return schema.DetectionData is IFileBasedDetectionData
                ? imageInfo.ScaleFactor
                : 1;
        }
    }
}
