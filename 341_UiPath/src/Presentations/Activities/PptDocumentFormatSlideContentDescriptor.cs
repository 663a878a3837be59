/*
 * Holds the modification list that the format-slide parent and its children share, plus the three
 * model types stored in it. Each model captures one setting when it is created. In Apply, it looks
 * up the slide by position and calls the matching slide operation on the named shape.
 */
using System.Collections.Generic;

namespace UiPath.Presentations.Activities
{
    public class PptDocumentFormatSlideContentDescriptor
    {
        /// <summary>
        /// Get-only and created once per descriptor: children append to it and the parent iterates
        /// it in insertion order.
        /// </summary>
        public List<ISlideContentModicationModel> Modifications { get; } = new List<ISlideContentModicationModel>();
    }

    public class ShapeZOrderModificationModel : ISlideContentModicationModel
    {
        private readonly ZOrderChangeType _changeType;

        internal ShapeZOrderModificationModel(ZOrderChangeType changeType)
        {
            _changeType = changeType;
        }

        public void Apply(IPptOpenXmlDocument pptDocument, int slideIndex, string shapeName)
        {
            // Any value other than BringToFront sends the shape to the back.
            if (_changeType == ZOrderChangeType.BringToFront)
            {
                pptDocument.GetSlideByPosition(slideIndex).BringToFront(shapeName);
            }
            else
            {
                pptDocument.GetSlideByPosition(slideIndex).SendToBack(shapeName);
            }
        }
    }

    public class ShapeFontSizeModificationModel : ISlideContentModicationModel
    {
        private readonly int _fontSize;

        internal ShapeFontSizeModificationModel(int fontSize)
        {
            // Scaled by 100, so 18 becomes 1800, matching DrawingML font sizes, which are
            // expressed in hundredths of a point.
            this._fontSize = fontSize * 100;
        }

        public void Apply(IPptOpenXmlDocument pptDocument, int slideIndex, string shapeName)
        {
            pptDocument.GetSlideByPosition(slideIndex).ChangeFontSizeOfShape(shapeName, _fontSize);
        }
    }

    public class ShapeChangeNameModel : ISlideContentModicationModel
    {
        private readonly string _newShapeName;

        internal ShapeChangeNameModel(string newShapeName)
        {
            this._newShapeName = newShapeName;
        }

        public void Apply(IPptOpenXmlDocument pptDocument, int slideIndex, string shapeName)
        {
            // Renames the shape found by its current name; the new name was already checked as
            // non-empty by the child activity that built this model.
            pptDocument.GetSlideByPosition(slideIndex).ChangeElementName(shapeName, _newShapeName);
        }
    }
}
