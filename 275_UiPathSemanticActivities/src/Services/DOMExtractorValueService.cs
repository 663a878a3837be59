/*
 * Fills the Value of each input-like element in a DOM tree. For each node, GetValue first tries
 * native sources: the selected radio label, the checkbox state, or the input or content-editable
 * text. Elements whose type source is not DOM-based may then fall back to text found inside the
 * element's area, first among its own descendants and then higher up its ancestors.
 * TryGetValidValue filters the candidate: date fields drop values equal to their format
 * placeholder and may reformat parseable dates, while other fields drop text that is only the
 * element's anchor label. All helpers are static and change nothing but Element.Value.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services;

internal class DOMExtractorValueService : IDOMExtractorValueService
{
    public void CollectValues(DOMTree tree)
    {
        foreach (var node in tree.GetNodes())
        {
            var value = GetValue(node);
            // Blank candidates are skipped, so an element keeps whatever Value it already had.
            if (!string.IsNullOrWhiteSpace(value) && TryGetValidValue(node.Element, value, out var finalValue))
            {
                node.Element.Value = finalValue;
            }
        }
    }

    /// <summary>
    /// Returns null for non-inputs, and also for DOM-based types whose native attempt failed.
    /// Generic text fallbacks are tried only for other type sources.
    /// </summary>
    private static string GetValue(DOMTreeNode node)
    {
        if (!node.Element.IsInput())
        {
            return null;
        }

        if (TryCollectNativeValue(node, out var value))
        {
            return value;
        }

        if (node.Element.DOMElement.ElementTypeSource.IsDOMBased())
        {
            return null;
        }

        if (TryCollectGenericValue(node, out value))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// Radio buttons and checkboxes report success even when the value stays null. A radio group
    /// with no selected item therefore ends the search in GetValue without trying the generic
    /// fallbacks.
    /// </summary>
    private static bool TryCollectNativeValue(DOMTreeNode node, out string value)
    {
        value = null;
        if (node.Element.ElementType == UIElementType.RadioButton)
        {
            TryCollectValueForRadioButtonGroup(node.Element, out value);
            return true;
        }

        if (node.Element.ElementType == UIElementType.Checkbox)
        {
            TryCollectValueForCheckbox(node.Element, out value);
            return true;
        }

        // Other elements qualify only as native input tags, content-editable elements or
        // framework-sourced elements.
        return CanCollectInputValue(node) && TryCollectInputValue(node, out value);
    }

    /// <summary>
    /// The sources are tried in order, and the first one yielding non-blank text wins: the
    /// element's own text, then text inside its area, then nearby text found up the hierarchy.
    /// </summary>
    private static bool TryCollectGenericValue(DOMTreeNode node, out string value)
    {
        if (TryCollectValueByText(node.Element, out value))
        {
            return true;
        }

        if (TryCollectValueByChildren(node, out value))
        {
            return true;
        }

        if (TryCollectValueByHierarchy(node, out value))
        {
            return true;
        }

        if (TryCollectNativeValue(node, out value))
        {
            return true;
        }

        return false;
    }

    private static bool CanCollectInputValue(DOMTreeNode node)
    {
        return node.Element.DOMElement.IsNativeInputByTag() ||
               node.Element.DOMElement.IsContentEditable ||
               node.Element.DOMElement.ElementTypeSource.IsFrameworkBased();
    }

    /// <summary>
    /// Returns false with a null result when the candidate must be discarded. Otherwise result
    /// holds the value to store, which may be reformatted.
    /// </summary>
    private static bool TryGetValidValue(DOMRawUiNodeElement element, string value, out string result)
    {
        result = value;
        // Only elements with both a date type and a non-blank format take the date path.
        if ((element.DateTimeInfo?.Type ?? DateTimeType.None) != DateTimeType.None &&
            !string.IsNullOrWhiteSpace(element.DateTimeInfo?.FormatInfo?.Format))
        {
            if (IsValueMatchingDateFormatPlaceholder(element, value))
            {
                result = null;
                return false;
            }

            if (TryFormatDateTimeValue(element, value, out var updated))
            {
                result = updated;
                return true;
            }

            // When the value is not a placeholder and cannot be normalized, the raw value is kept
            // as long as it is non-blank.
            return !string.IsNullOrWhiteSpace(result);
        }

        // Text equal to the anchor label is treated as the label rather than a value, unless the
        // input really holds that text. For example, an empty field with anchor "Email" whose text
        // also reads "Email" gets no value.
        if (value == element.TextAnchor && value != element.DOMElement.InputValue)
        {
            result = null;
            return false;
        }

        return true;
    }

    private static void TryCollectValueForRadioButtonGroup(DOMRawUiNodeElement element, out string value)
    {
        value = null;
        if (element.RadioButtonsInfo is null)
        {
            return;
        }

        value = element.RadioButtonsInfo.SelectedItem?.LabelText;
    }

    private static void TryCollectValueForCheckbox(DOMRawUiNodeElement element, out string value)
    {
        // A checkbox always yields "true" or "false", so it always gets a value.
        value = element.DOMElement.IsSelected ? "true" : "false";
    }

    private static bool TryCollectInputValue(DOMTreeNode node, out string value)
    {
        value  = node.Element.DOMElement.InputValue;
        // A content-editable element with no input value falls back to the text of its first
        // text-type descendant.
        if (string.IsNullOrWhiteSpace(value) && node.Element.DOMElement.IsContentEditable)
        {
            value = node.GetFlatNonContainerChildren().FirstOrDefault(e => e.Element.IsText())?.Element.Text;
        }

        // A whitespace-only value still counts as found here; CollectValues rejects it later.
        return value != null;
    }

    private static bool TryCollectValueByText(DOMRawUiNodeElement element, out string value)
    {
        value = element.Text;
        return !string.IsNullOrWhiteSpace(value);
    }

    private static bool TryCollectValueByChildren(DOMTreeNode node, out string value)
    {
        value = null;

        // Keeps descendants whose area lies within the node's area at a 0.9 ratio, then orders
        // them by row so the joined text reads in layout order.
        var elements = node
            .GetFlatNonContainerChildren()
            .Where(f => node.Element.Area.Contains(f.Element.Area, 0.9))
            .OrderByRow(f => f.Element.DOMElement.AbsoluteRegion)
            .ToArray();
        if (!elements.Any())
        {
            return false;
        }

        return TryCollectValueFromChildren(elements, out value);
    }

    /// <summary>
    /// Walks up from the parent and gathers descendants of each ancestor whose area falls inside
    /// the node's area at a 0.75 ratio.
    /// </summary>
    private static bool TryCollectValueByHierarchy(DOMTreeNode node, out string value)
    {
        value = null;

        var hashElements = new HashSet<DOMTreeNode>();
        var parent = node.GetParent();
        var item = parent;
        // The root itself is never scanned, so a node directly under the root gets no value from
        // this path.
        while (!item.IsRoot)
        {
            var children = item.GetFlatNonContainerChildren();
            if (item != parent)
            {
                // Above the direct parent, an ancestor that contains another input stops the walk,
                // so text belonging to a neighbouring field is not taken.
                if (children.Any(f => f.Element.IsInput() && f != node))
                {
                    break;
                }
            }

            // The walk also stops once an ancestor is more than three times the node's height. For
            // a node 20 high, an ancestor 61 high ends the walk.
            if (item.Element.Area.Height > node.Element.Area.Height * 3)
            {
                break;
            }

            foreach (var child in children)
            {
                // Children of nested ancestors overlap, so the set keeps each node only once
                // across levels.
                if (hashElements.Contains(child))
                {
                    continue;
                }

                if (node.Element.Area.Contains(child.Element.Area, 0.75))
                {
                    hashElements.Add(child);
                }
            }

            item = item.GetParent();
        }

        if (!hashElements.Any())
        {
            return false;
        }

        return TryCollectValueFromChildren(
            hashElements.OrderByRow(f => f.Element.Area).ToArray(), out value);
    }

    private static bool TryCollectValueFromChildren(DOMTreeNode[] children, out string value)
    {
        value = null;

        var textBuilder = new System.Text.StringBuilder();
        // Anchor labels and invalid text elements are skipped, and the rest are joined with single
        // spaces; for example "12" and "kg" become "12 kg".
        foreach (var element in children.Select(f => f.Element)
                     .Where(c => !c.DOMElement.IsUsedAsAnchor && c.DOMElement.IsValidTextElement()))
        {
            textBuilder.Append($" {element.Text}");
        }

        value = textBuilder.ToString().Trim();
        return !string.IsNullOrWhiteSpace(value);
    }

    private static bool TryFormatDateTimeValue(DOMRawUiNodeElement element, string value, out string dateTimeValue)
    {
        dateTimeValue = value;
        var dateTimeInfo = element.DateTimeInfo;
        if (string.IsNullOrWhiteSpace(dateTimeInfo?.FormatInfo?.Format) || string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var format = dateTimeInfo.FormatInfo.Format;
        // When the format contains no spaces, spaces are stripped from the value as well. With
        // format "MM/dd/yyyy", the value "05 / 12 / 2024" becomes "05/12/2024" before parsing.
        var hasSpace = format.Contains(" ");

        var cleanValue = value;
        if (!hasSpace)
        {
            cleanValue = cleanValue.Replace(" ", string.Empty);
        }

        if (UiPath.UIAutomationNext.Utils.DateTimeUtils.TryParseDate(cleanValue, format, out _))
        {
            dateTimeValue = cleanValue;
            return !string.IsNullOrWhiteSpace(cleanValue);
        }

        // As a fallback for standard date types, the raw value is parsed with the type's standard
        // format and rewritten in the element's own format.
        if (dateTimeInfo.Type.IsStandardDateTimeType() &&
            UiPath.UIAutomationNext.Utils.DateTimeUtils.TryParseDate(value, dateTimeInfo.Type.GetValueStandardFormat(),
                out var parsedDate) &&
            DateTimeHelper.TryGetDateStringFromDateTime(parsedDate, dateTimeInfo.FormatInfo, out var contextDate))
        {
            dateTimeValue = contextDate;
            return !string.IsNullOrWhiteSpace(cleanValue);
        }

        return false;
    }

    private static bool IsValueMatchingDateFormatPlaceholder(DOMRawUiNodeElement element, string value)
    {
        var format = element.DateTimeInfo?.FormatInfo?.Format;
        if (string.IsNullOrWhiteSpace(format) || string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var hasSpace = format.Contains(" ");
        var formatLowerCase = format.ToLowerInvariant();
        var valueLowerCase = value.ToLowerInvariant();
        
        if (!hasSpace)
        {
            valueLowerCase = valueLowerCase.Replace(" ", string.Empty);
        }

        // The comparison ignores case, and spaces too when the format has none. Format
        // "MM/DD/YYYY" and value "mm / dd / yyyy" therefore match, and the value is discarded as a
        // placeholder.
        return formatLowerCase == valueLowerCase;
    }
}
