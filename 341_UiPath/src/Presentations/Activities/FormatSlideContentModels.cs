/*
 * Each formatting model stores one setting from its internal constructor. In Apply, it forwards
 * that setting, together with the slide number and shape name, to the presentation's slide content
 * operations. FormatSlideContentModification links the child activities to FormatSlideContent and
 * its descriptor, and is hidden from the property browser.
 */
using System.ComponentModel;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    public class ZIndexModificationModel : IFormatSlideModicationModel
    {
        private readonly ZIndexChangeType _changeType;

        internal ZIndexModificationModel(ZIndexChangeType changeType)
        {
            _changeType = changeType;
        }

        public void Apply(IPresentation presentation, int slideNumber, string contentPlaceholder)
        {
            // Only BringToFront brings the shape forward. Every other ZIndexChangeType value is
            // treated as sending the shape to the back.
            if (_changeType == ZIndexChangeType.BringToFront)
            {
                presentation.SlideContentOperations.BringToFront(slideNumber, contentPlaceholder);
            }
            else
            {
                presentation.SlideContentOperations.SendToBack(slideNumber, contentPlaceholder);
            }
        }
    }

    public class FontSizeModificationModel : IFormatSlideModicationModel
    {
        private readonly int _fontSize;

        internal FontSizeModificationModel(int fontSize)
        {
            _fontSize = fontSize;
        }

        public void Apply(IPresentation presentation, int slideNumber, string contentPlaceholder)
        {
            presentation.SlideContentOperations.ChangeFontSize(slideNumber, contentPlaceholder, _fontSize);
        }
    }

    public class ChangeShapeNameModel : IFormatSlideModicationModel
    {
        private readonly string _newShapeName;

        internal ChangeShapeNameModel(string newShapeName)
        {
            _newShapeName = newShapeName;
        }

        public void Apply(IPresentation presentation, int slideNumber, string contentPlaceholder)
        {
            presentation.SlideContentOperations.ChangeShapeName(slideNumber, contentPlaceholder, _newShapeName);
        }
    }

    /// <summary>
    /// Browsable(false) keeps this abstract base out of the property browser. The concrete
    /// subclasses are the activities users place.
    /// </summary>
    [Browsable(false)]
    public abstract class FormatSlideContentModification : BaseChildActivityWithDescriptor<FormatSlideContent, FormatSlideContentDescriptor>
    {
        protected override string ActivityInScopeValidationMessage => UiPath_Presentations_Activities.ValidationMessage;
    }
}
