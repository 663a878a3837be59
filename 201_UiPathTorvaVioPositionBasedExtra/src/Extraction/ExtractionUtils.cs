/*
 * Helpers shared by extraction. One crops a template box out of a rendered page image for a
 * caller-supplied extractor. The others build the string tags that identify fields, table headers
 * and table cells by page and position.
 */
using System;
using System.Drawing;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal static class ExtractionUtils
    {
        public static T ExtractFromImage<T>(RenderedImage renderedImage, Box crop, Func<Bitmap, T> extractorLogic) {
            // Box coordinates are multiplied by the render scale on both axes to get pixel
            // coordinates.
            Rectangle cropRectangle = crop.Scale(renderedImage.Scale, renderedImage.Scale).ToRectangle();

            // Clipping to the bitmap keeps the crop in range; a box wholly outside yields zero
            // width or height, and then default(T) is returned without calling the extractor.
            cropRectangle.Intersect(new Rectangle(0, 0, renderedImage.Bitmap.Size.Width, renderedImage.Bitmap.Size.Height));
            if (cropRectangle.Width == 0 || cropRectangle.Height == 0) {
                return default (T);
            }

            // The crop is disposed once extractorLogic returns, so the callback must not keep the
            // bitmap.
            using (Bitmap croppedBitmap = renderedImage.Bitmap.CropImage(cropRectangle)) {
                return extractorLogic(croppedBitmap);
            }
        }

        /// <summary>
        /// Box values use N2 format, e.g. Top 12.5 becomes "12.50", so the tag is fixed for a given
        /// field, page and box.
        /// </summary>
        public static string CreateTag(FieldTemplate fieldTemplate, int templatePageIndex) {
            return $"{fieldTemplate.Field}_@page@_{templatePageIndex}_@box@_{fieldTemplate.Box.Top:N2}_{fieldTemplate.Box.Left:N2}_{fieldTemplate.Box.Width:N2}_{fieldTemplate.Box.Height:N2}";
        }

        public static string CreateTag(TableCellTemplate cell, string fieldId, int templatePageIndex) {
            return $"{fieldId}_@page@_{templatePageIndex}_@row@_{cell.Row}";
        }
        
        /// <summary>
        /// Headers use row -1 where cells use cell.Row, and neither tag includes the box.
        /// </summary>
        public static string CreateTag(TableHeaderTemplate headerTemplate, int templatePageIndex) {
            return $"{headerTemplate.FieldId}_@page@_{templatePageIndex}_@row@_-1";
        }
    }
}
