/*
 * Builds lists of shapes, charts, pictures, OLE objects and tables from an Open XML slide's shape
 * tree, each tagged with the slide index and its drawing name, or an empty string when there is
 * none. Every collection is a deferred LINQ query over the slide's elements, so it is evaluated
 * each time it is enumerated and needs the slide document to still be available then. When the
 * slide has no common slide data or shape tree, the constructor returns early and every collection
 * stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;

using PresentationSlide = DocumentFormat.OpenXml.Presentation.Slide;
using Table = DocumentFormat.OpenXml.Drawing.Table;
using VideoFromFile = DocumentFormat.OpenXml.Drawing.VideoFromFile;
using AudioFromFile = DocumentFormat.OpenXml.Drawing.AudioFromFile;
using ChartReference = DocumentFormat.OpenXml.Drawing.Charts.ChartReference;

namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlSlide
    {
        public int Index { get; set; }

        public IEnumerable<OpenXmlShape> Shapes { get; set; }

        public IEnumerable<OpenXmlChart> Charts { get; set; }

        public IEnumerable<OpenXmlPicture> Pictures { get; set; }

        public IEnumerable<OpenXmlOleObject> OleObjects { get; set; }

        public IEnumerable<OpenXmlTable> Tables { get; set; }

        public OpenXmlSlide(PresentationSlide slide, int slideIndex)
        {
            Index = slideIndex;

            ShapeTree shapeTree = slide.GetFirstChild<CommonSlideData>()?.GetFirstChild<ShapeTree>();
            if (shapeTree is null)
            {
                return;
            }

            // Descendants also finds shapes nested inside group shapes, not just top-level ones.
            Shapes = shapeTree.Descendants<Shape>().Select(x => new OpenXmlShape
            {
                SlideId = slideIndex,
                ShapeName = x.NonVisualShapeProperties?.NonVisualDrawingProperties?.Name ?? string.Empty
            });

            // A graphic frame counts as a chart only when it holds a chart reference; frames
            // holding tables or OLE objects go to the separate queries below.
            Charts = shapeTree.Descendants<GraphicFrame>().Where(IsChart).Select(x => new OpenXmlChart
            {
                SlideId = slideIndex,
                ChartName = x.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Name ?? string.Empty
            });

            // A picture whose parent is an OLE object is that object's icon, so it is left out
            // here and the object is reported only under OleObjects.
            Pictures = shapeTree.Descendants<Picture>().Where(p => !IsObjectIcon(p)).Select(x => new OpenXmlPicture
            {
                SlideId = slideIndex,
                PictureName = x.NonVisualPictureProperties?.NonVisualDrawingProperties?.Name ?? string.Empty,
                PictureType = GetType(x)
            });

            OleObjects = shapeTree.Descendants<GraphicFrame>().Where(IsFile).Select(x => new OpenXmlOleObject
            {
                SlideId = slideIndex,
                ShapeLabel = x.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Name ?? string.Empty,
                ObjectType = GetType(x)
            });

            Tables = shapeTree.Descendants<GraphicFrame>().Where(IsTable).Select(x => new OpenXmlTable
            {
                SlideId = slideIndex,
                TableName = x.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Name ?? string.Empty
            });
        }

        private bool IsTable(GraphicFrame frame)
            => frame.Descendants().Any(d => d is Table);

        private bool IsFile(GraphicFrame frame)
            => frame.Descendants().Any(d => d is OleObject);

        private bool IsChart(GraphicFrame frame)
            => frame.Descendants<ChartReference>().Any();

        /// <summary>
        /// Checks only the direct parent, so an icon picture nested deeper under an OLE object is
        /// still listed as a picture.
        /// </summary>
        private bool IsObjectIcon(Picture picture)
            => picture.Parent is OleObject;

        /// <summary>
        /// These GetType overloads take a parameter, so they sit beside object.GetType without
        /// replacing it. Video is checked before audio, so a picture holding both is reported as
        /// Video.
        /// </summary>
        private static OpenXmlPictureType GetType(Picture p)
        {
            if (p.Descendants<VideoFromFile>().Any() || p.Descendants<Video>().Any())
            {
                return OpenXmlPictureType.Video;
            }

            if (p.Descendants<AudioFromFile>().Any() || p.Descendants<Audio>().Any())
            {
                return OpenXmlPictureType.Audio;
            }

            return OpenXmlPictureType.Picture;
        }

        /// <summary>
        /// Any OLE frame without an embed element is reported as Link.
        /// </summary>
        private static OpenXmlOleObjectType GetType(GraphicFrame o)
        {
            if (o.Descendants<OleObjectEmbed>().Any())
            {
                return OpenXmlOleObjectType.Embed;
            }

            return OpenXmlOleObjectType.Link;
        }
    }
}
