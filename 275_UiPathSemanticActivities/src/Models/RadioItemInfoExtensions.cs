/*
 * Merges the radio and label driver areas of radio items into one enclosing rectangle, or returns
 * Rectangle.Empty for a null or empty sequence.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UiPath.Semantic.Activities.Models;

internal static class RadioItemInfoExtensions
{
    public static Rectangle GetRadioArea(this IEnumerable<IRadioItemInfoBounds>? items)
    {
        var itemsArr = items?.ToArray() ?? [];

        if (itemsArr == null || !itemsArr.Any())
        {
            return Rectangle.Empty;
        }

        var res = itemsArr[0].RadioDriverArea ?? Rectangle.Empty;
        if (itemsArr[0].LabelDriverArea.HasValue)
        {
            // For example, radio (10,10,5,5) and label (20,10,30,5) give (10,10,40,5); a label
            // with no radio area is used as is.
            res = itemsArr[0].RadioDriverArea.HasValue ? Rectangle.Union(res, itemsArr[0].LabelDriverArea.Value) : itemsArr[0].LabelDriverArea.Value;
        }

        // Later items count only when they have a radio area; an item with a label but no radio
        // area is skipped.
        foreach (var item in itemsArr.Skip(1).Where(r => r.RadioDriverArea != null))
        {
            res = Rectangle.Union(res, item.RadioDriverArea ?? Rectangle.Empty);
            if (item.LabelDriverArea.HasValue)
            {
                res = Rectangle.Union(res, item.LabelDriverArea ?? Rectangle.Empty);
            }
        }

        return res;
    }
}
