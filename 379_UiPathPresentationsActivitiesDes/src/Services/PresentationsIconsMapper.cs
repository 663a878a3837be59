/*
 * Maps presentation item types and icon names to themed icon URIs by inserting the icon name into
 * a fixed URI template. Item types that are not in the table fall back to a default icon, or to
 * null when the caller asks for no default.
 */
using System.Collections.Generic;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal static class PresentationsIconsMapper
    {
        private const string PresentationIconUriTemplate = "uipath://UiPath.Presentations.Activities.Design;Themes/Icons/{0}";
        private const string DefaultIcon = "PresentationPreviewProviderIcon";

        /// <summary>
        /// PptDocument and PowerPointDocument share the same file icon.
        /// </summary>
        private static readonly IReadOnlyDictionary<PresentationNamedItemType, string> s_itemTypeToIconUri = new Dictionary<PresentationNamedItemType, string>
        {
            { PresentationNamedItemType.Shape, "PresentationShapeIcon" },
            { PresentationNamedItemType.Picture, "PresentationPictureIcon" },
            { PresentationNamedItemType.SlideMaster, "PresentationSlideMasterIcon" },
            { PresentationNamedItemType.Layout, "PresentationLayoutIcon" },
            { PresentationNamedItemType.Slide, "PresentationSlideIcon" },
            { PresentationNamedItemType.Chart, "PresentationChartIcon" },
            { PresentationNamedItemType.PptDocument, "PresentationFileIcon" },
            { PresentationNamedItemType.PowerPointDocument, "PresentationFileIcon" }
        };

        /// <summary>
        /// Both properties format a new URI string on every read.
        /// </summary>
        internal static string PowerPointCardIcon => GetUriForIcon("PowerPointApplicationScopeIcon");
        internal static string PowerPointLinkedItemIcon => GetUriForIcon("PresentationLinkedItemIcon");

        /// <summary>
        /// Uses only the item's type, so items of the same type always get the same icon.
        /// </summary>
        internal static string GetIconFor(PresentationNamedItem item, bool returnDefault = true)
        {
            return GetIconFor(item.ItemType, returnDefault);
        }

        internal static string GetIconFor(PresentationNamedItemType itemType, bool returnDefault = true)
        {
            if (s_itemTypeToIconUri.TryGetValue(itemType, out var icon))
            {
                return GetUriForIcon(icon);
            }

            // An unmapped type returns the default preview icon unless returnDefault is false, in
            // which case it returns null.
            return returnDefault ? GetDefaultIcon() : null;
        }

        internal static string GetDefaultIcon()
        {
            return GetUriForIcon(DefaultIcon);
        }

        internal static string GetUriForIcon(string icon)
        {
            return string.Format(PresentationIconUriTemplate, icon);
        }
    }
}
