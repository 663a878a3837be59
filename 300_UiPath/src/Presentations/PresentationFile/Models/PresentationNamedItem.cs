/*
 * Defines the record for one nameable presentation element and builds a display label that adds a
 * localized type tag in brackets after the name. Which properties get filled depends on the
 * producer: slides carry SlideIndex and Name, layouts carry SlideMaster, and slide masters carry
 * only Name and type.
 */
using Annotations = System.Diagnostics.CodeAnalysis;

namespace UiPath.Presentations.PresentationFile.Models
{
    public class PresentationNamedItem
    {
        public string Name { get; set; }

        /// <summary>
        /// Filled with the 1-based position from interop; 0 for items that are not on a slide, such
        /// as layouts and masters.
        /// </summary>
        public int SlideIndex { get; set; }

        /// <summary>
        /// Set only for layouts, to the name of the slide master they belong to.
        /// </summary>
        public string SlideMaster { get; set; }

        public PresentationNamedItemType ItemType { get; set; }
    }

    internal static class PresentationNamedItemExtensions
    {
        /// <summary>
        /// A Table item named Title 1 gives Title 1, a space, then the localized table label in
        /// square brackets; a null Name just adds nothing before the bracket.
        /// </summary>
        public static string GetLabelWithNameAndType(this PresentationNamedItem item)
            => item.Name + " [" + GetItemTypeLabel(item) + "]";

        private static string GetItemTypeLabel(PresentationNamedItem item)
        {
            switch (item.ItemType)
            {
                case PresentationNamedItemType.Slide:
                    return Properties.UiPath_Presentations.AutoCompleteOptionSlide;
                case PresentationNamedItemType.Shape:
                    return Properties.UiPath_Presentations.AutoCompleteOptionShape;
                case PresentationNamedItemType.Picture:
                    return Properties.UiPath_Presentations.AutoCompleteOptionPicture;
                case PresentationNamedItemType.Video:
                    return Properties.UiPath_Presentations.AutoCompleteOptionVideo;
                case PresentationNamedItemType.Audio:
                    return Properties.UiPath_Presentations.AutoCompleteOptionAudio;
                case PresentationNamedItemType.Chart:
                    return Properties.UiPath_Presentations.AutoCompleteOptionChart;
                case PresentationNamedItemType.Layout:
                    return Properties.UiPath_Presentations.AutoCompleteOptionLayout;
                case PresentationNamedItemType.SlideMaster:
                    return Properties.UiPath_Presentations.AutoCompleteOptionSlideMaster;
                case PresentationNamedItemType.OleObjectEmbedded:
                    return Properties.UiPath_Presentations.AutoCompleteOptionEmbeddedFile;
                case PresentationNamedItemType.OleObjectLinked:
                    return Properties.UiPath_Presentations.AutoCompleteOptionLinkedFile;
                case PresentationNamedItemType.Table:
                    return Properties.UiPath_Presentations.AutoCompleteOptionTable;
                case PresentationNamedItemType.PlaceholderMedia:
                    return Properties.UiPath_Presentations.AutoCompleteOptionPlaceholderMedia;
                case PresentationNamedItemType.PlaceholderObject:
                    return Properties.UiPath_Presentations.AutoCompleteOptionPlaceholderObject;
                case PresentationNamedItemType.PlaceholderPicture:
                    return Properties.UiPath_Presentations.AutoCompleteOptionPlaceholderPicture;
                case PresentationNamedItemType.PlaceholderTable:
                    return Properties.UiPath_Presentations.AutoCompleteOptionPlaceholderTable;
                // Any item type not listed here, including the default left on slide items, gets
                // an empty tag, so the label ends in empty brackets.
                default:
                    return string.Empty;
            }
        }
    }
}
