/*
 * Predicates and accessors over WebElementData records gathered from a page: tag, ARIA role and
 * type checks, structural look-alike comparison, text cleanup, parsing of the option and text-node
 * position strings, and marking an element as ignored. Tag, role and type tests compare while
 * ignoring case, and the tag tests return false for a null element, while helpers that read
 * properties directly need a non-null one. Ignore resets the tag and element type, so an ignored
 * element no longer passes the tag or element-type tests.
 */
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;

using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class WebElementDataExtensions
    {
        /// <summary>
        /// Position is left out and only the region's size is compared, so identical items at
        /// different spots, such as rows of a list, count as equal; strings are compared exactly,
        /// case included.
        /// </summary>
        public static bool EqualsForElementStructure(this WebElementData e1, WebElementData e2)
        {
            if (e1.AbsoluteRegion.Size != e2.AbsoluteRegion.Size
                || e1.Tag != e2.Tag
                || e1.Class != e2.Class
                || e1.Type != e2.Type
                || e1.AriaRole != e2.AriaRole
                || e1.IconHash != e2.IconHash)
            {
                return false;
            }

            return true;
        }

        public static bool IsHiddenByType(this WebElementData e) => e.IsTag("hidden");
        public static bool IsLabelByTag(this WebElementData e) => e.IsTag("label");
        public static bool IsInputByTag(this WebElementData e) => e.IsTag("input");
        public static bool IsTextAreaByTag(this WebElementData e) => e.IsTag("textarea");
        public static bool IsSelectByTag(this WebElementData e) => e.IsTag("select");
        public static bool IsLegendByTag(this WebElementData e) => e.IsTag("legend");
        public static bool IsIFrameByTag(this WebElementData e) => e.IsTag("iframe");
        public static bool IsTableByTag(this WebElementData e) => e.IsTag("table");
        public static bool IsTableBodyByTag(this WebElementData e) => e.IsTag("tbody");
        public static bool IsTableCellByTag(this WebElementData e) => e.IsTag("td");
        public static bool IsTableRowByTag(this WebElementData e) => e.IsTag("tr");
        public static bool IsTableHeadByTag(this WebElementData e) => e.IsTag("thead");
        public static bool IsTableCellHeaderByTag(this WebElementData e) => e.IsTag("th");
        public static bool IsLinkByTag(this WebElementData e) => e.IsTag("a");
        public static bool IsButtonByTag(this WebElementData e) => e.IsTag("button");
        public static bool IsButtonByRole(this WebElementData e) => "button".Equals(e?.AriaRole, StringComparison.OrdinalIgnoreCase);
        public static bool IsListboxByRole(this WebElementData e) => "listbox".Equals(e?.AriaRole, StringComparison.OrdinalIgnoreCase);
        public static bool IsOptionByRole(this WebElementData e) => "option".Equals(e?.AriaRole, StringComparison.OrdinalIgnoreCase);
        public static bool IsIcon(this WebElementData e) => e?.ElementType is UiPath.UIAutomationNext.Enums.UIElementType.Icon;
        /// <summary>
        /// Goes through the UIElementType overload below, which counts buttons as inputs.
        /// </summary>
        public static bool IsInputElement(this WebElementData e) => e.ElementType.IsInputElement();
        public static bool IsCheckboxByType(this WebElementData e) => "checkbox".Equals(e?.Type, StringComparison.OrdinalIgnoreCase);
        public static bool IsRadioByType(this WebElementData e) => "radio".Equals(e?.Type, StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Text nodes are inline whatever their tag; other elements need one of s_inlineTags.
        /// </summary>
        public static bool IsInlineElement(this WebElementData e) => e.IsTextNode || s_inlineTags.Any(tag => tag.Equals(e.Tag, StringComparison.OrdinalIgnoreCase));
        public static bool IsNativeInputByTag(this WebElementData e) => e.IsInputByTag() || e.IsSelectByTag() || e.IsTextAreaByTag();
        /// <summary>
        /// InputComponent is not in this set; IsInputOrInputComponentElement covers both.
        /// </summary>
        public static bool IsInputElement(this UiPath.UIAutomationNext.Enums.UIElementType elType) =>
            elType is UiPath.UIAutomationNext.Enums.UIElementType.Button
                  or UiPath.UIAutomationNext.Enums.UIElementType.Select
                  or UiPath.UIAutomationNext.Enums.UIElementType.TextBox
                  or UiPath.UIAutomationNext.Enums.UIElementType.Checkbox
                  or UiPath.UIAutomationNext.Enums.UIElementType.Radio;

        /// <summary>
        /// Look-alikes: the same shape and styling (see EqualsForElementStructure).
        /// </summary>
        public static bool IsSimilar(this WebElementData e, WebElementData other) => e.EqualsForElementStructure(other);

        /// <summary>
        /// True when the element is of one of the given kinds: a listbox by its own look, or by the
        /// element that represents it (the wrapper of a hidden native control, given first with
        /// the element), a button or an input.
        /// </summary>
        public static bool TypeIn(this WebElementData e, Func<WebElementData, bool> isListbox, Func<WebElementData, WebElementData, bool> isRepresentedByListbox, Func<WebElementData, bool> isButton, Func<WebElementData, bool> isInput) =>
            isListbox(e) || (e.IsRepresentedBy is not null && isRepresentedByListbox(e.IsRepresentedBy, e)) || isButton(e) || isInput(e);

        public static bool IsInputFile(this WebElementData e) => e.IsInputByTag() && "file".Equals(e?.Type, StringComparison.OrdinalIgnoreCase);
        public static bool IsGroupByRole(this WebElementData element)
        {
            var role = element.AriaRole?.ToLowerInvariant();
            // A null role gives null here and matches neither value.
            return role is "group" or "radiogroup";
        }
        /// <summary>
        /// Matched in lowercase against s_roles; a null role is not found.
        /// </summary>
        public static bool IsInputByRole(this WebElementData element) => s_roles.Contains(element.AriaRole?.ToLowerInvariant());
        public static bool IsInputComponentElement(this WebElementData element) => element.ElementType is UiPath.UIAutomationNext.Enums.UIElementType.InputComponent;
        public static bool IsInputOrInputComponentElement(this WebElementData element) => element.IsInputElement() || element.IsInputComponentElement();
        public static bool IsTableElement(this WebElementData element) => element.ExtractedTable is not null;
        /// <summary>
        /// Both sides of the region must be larger than 5, so tiny text fragments are excluded.
        /// </summary>
        public static bool IsValidTextElement(this WebElementData e) => e.ElementType is UiPath.UIAutomationNext.Enums.UIElementType.Text && e.HasValidText() && e.AbsoluteRegion.Height > 5 && e.AbsoluteRegion.Width > 5;
        public static bool HasValidText(this WebElementData e) => !string.IsNullOrWhiteSpace(e.GetValidText());
        public static string GetValidText(this WebElementData e)
        {
            // Blank or null inner text falls back to the input value, returned as is and possibly
            // null or blank.
            if (e.InnerText is var text && string.IsNullOrWhiteSpace(text))
            {
                return e.InputValue;
            }

            var sb = new StringBuilder(text.Length);
            text.ForEach(c =>
            {
                // Control characters such as tabs and line breaks are dropped, while letters,
                // digits, punctuation, symbols and spaces are kept.
                if (char.IsLetterOrDigit(c) || char.IsPunctuation(c) || char.IsSymbol(c) || char.IsSeparator(c))
                {
                    sb.Append(c);
                }

                // Each newline becomes one space unless the text so far is empty or already ends
                // in a space: Name:\nJohn gives Name: John, and a\tb gives ab.
                if (c is '\n' && sb.Length > 0 && sb[^1] != ' ')
                {
                    sb.Append(' ');
                }
            });

            return sb.ToString();
        }

        /// <summary>
        /// A substring test, so btn also matches btn-primary.
        /// </summary>
        public static bool ClassContains(this WebElementData element, string className) => element.Class is not null && element.Class.IndexOf(className, StringComparison.OrdinalIgnoreCase) is not -1;

        /// <summary>
        /// Compares absolute regions, with 0.9 as the default share passed on to the region's
        /// Contains.
        /// </summary>
        public static bool Contains(this WebElementData e, WebElementData other, double percentage = 0.9) => e.AbsoluteRegion.Contains(other.AbsoluteRegion, percentage);

        public static bool TryGetTextNodeRelativePosition(this WebElementData e, out Rectangle position)
        {
            position = Rectangle.Empty;
            try
            {
                if (!e.IsTextNode || string.IsNullOrWhiteSpace(e.TextNodePos))
                {
                    return false;
                }

                // TextNodePos holds bar-separated numbers read with the invariant culture and
                // truncated: 10.7|20|110|40 gives left 10, top 20, right 110, bottom 40, a 100 by
                // 20 rectangle.
                var positions = e.TextNodePos.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (int)Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

                if (positions.Length != 4)
                {
                    return false;
                }

                position = Rectangle.FromLTRB(positions[0], positions[1], positions[2], positions[3]);
                // Rectangle.IsEmpty is true only when position and size are all zero, so 0|0|0|0
                // fails.
                return !position.IsEmpty;
            }
            catch (Exception ex)
            {
                // Unparseable numbers land here and are traced.
                ex.Trace(TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// A missing options string gives an empty array; empty entries are removed before
        /// trimming, so a blank entry between bars comes back as an empty string.
        /// </summary>
        public static string[] GetOptions(this WebElementData e) => e.OptionsAsString?.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(option => option.Trim()).ToArray() ?? Array.Empty<string>();

        /// <summary>
        /// 0 stands for both a missing and a non-numeric id.
        /// </summary>
        public static int GetId(this WebElementData e) => int.TryParse(e.ElementExtractionId, out var id) ? id : 0;

        /// <summary>
        /// Null elements are left alone; otherwise the tag, type, type source, region and node are
        /// reset, so tag, element-type and region-size checks stop matching.
        /// </summary>
        public static void Ignore(this WebElementData e)
        {
            if (e is null)
            {
                return;
            }

            e.Tag = string.Empty;
            e.ElementType = UiPath.UIAutomationNext.Enums.UIElementType.Unknown;
            e.ElementTypeSource = ElementTypeSource.None;
            e.AbsoluteRegion = Rectangle.Empty;
            e.Node = default;
        }

        /// <summary>
        /// A null element has a null tag and never matches.
        /// </summary>
        private static bool IsTag(this WebElementData e, string tag) => string.Equals(e?.Tag, tag, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Roles, in lowercase, that IsInputByRole treats as inputs.
        /// </summary>
        private static readonly string[] s_roles =
        {
            "combobox",
            "textbox",
            "checkbox",
            "radio"
        };

        /// <summary>
        /// Tags, compared ignoring case, that IsInlineElement treats as inline.
        /// </summary>
        private static readonly string[] s_inlineTags =
        {
            "span",
            "a",
            "em",
            "strong",
            "b",
            "i",
            "q",
            "mark",
            "code",
            "br",
            "sup"
        };
    }
}
