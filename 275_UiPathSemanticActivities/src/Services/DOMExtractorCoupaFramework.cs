/*
 * Reclassifies Coupa page controls held in a DOMCache. UpdateElementsAsync visits each cached
 * element that has no FrameworkInfo yet and runs the detectors in s_detectors order; Any stops at
 * the first one that returns true, and the element then gets ElementTypeSource.Framework. The
 * detectors recognise select boxes covered by "chosen" divs, account buttons, the two multi-select
 * layouts in s_genericMultiSelects, and text inputs with combobox classes, and mostly turn them
 * into ComboBox elements with values and label anchors. Detectors set FrameworkInfo, sometimes on
 * related elements, so anything they handled is skipped if the loop reaches it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMExtractorCoupaFramework : IDOMExtractorFramework
{
    /// <summary>
    /// Order matters: an element matched by an earlier detector is never offered to the later ones.
    /// </summary>
    private static readonly Func<DOMCache, WebElementData, CoupaElementProperties, bool>[] s_detectors = new Func<DOMCache, WebElementData, CoupaElementProperties, bool>[]
    {
        DetectDivCoveredSelect,
        DetectControlsTransformingIntoComboAtClick,
        DetectDivEmulatedMultiselect,
        DetectMultiValuePicker,
        DetectInputTypeTextAsCombobox
    };

    /// <summary>
    /// Any one of these classes is enough to turn a non-empty text input into a ComboBox in
    /// DetectInputTypeTextAsCombobox.
    /// </summary>
    private static readonly string[] s_classesOfInputTypeTextAsCombo = new[]
    {
        "ui-autocomplete-input",
        "ComboBox__input",
        "inputSearch"
    };

    /// <summary>
    /// Describes one multi-select layout: a text input carrying all InputTextClasses, optionally
    /// under a parent with the given tag and class, inside an ancestor with AncestorTag and
    /// AncestorClass, whose children with ChildTag and ChildClass hold the selected values; a null
    /// or empty parent tag or class skips that check.
    /// </summary>
    internal record GenericMultiSelect
    {
        public string[] InputTextClasses { get; init; }

        public string InputTextParentTag { get; init; }
        public string InputTextParentClass { get; init; }

        public string AncestorTag { get; init; }
        public string AncestorClass { get; init; }

        public string ChildTag { get; init; }
        public string ChildClass { get; init; }
    }

    private enum MultiSelectType
    {
        DivEmulatedMultiselect,
        MultiValuePicker
    }

    /// <summary>
    /// The first layout needs four classes on the input and has no parent check; the second needs
    /// no input classes, because the empty array lets the loop pass, but it requires an LI parent
    /// with class multi_value_field_wrapper.
    /// </summary>
    private static Dictionary<MultiSelectType, GenericMultiSelect> s_genericMultiSelects = new Dictionary<MultiSelectType, GenericMultiSelect> {
        [MultiSelectType.DivEmulatedMultiselect] = new GenericMultiSelect
        {
            InputTextClasses = new[] {
                "ComboBox__input",
                "-clearable",
                "-multiSelectField",
                "s-multiSelectField",
            },
            InputTextParentTag = null,
            InputTextParentClass = null,
            AncestorTag = "DIV",
            AncestorClass = "s-comboBoxContainer",
            ChildTag = "DIV",
            ChildClass = "ComboBox__multiValue",
        },
        [MultiSelectType.MultiValuePicker] = new GenericMultiSelect
        {
            InputTextClasses = new string[] { },
            InputTextParentTag = "LI",
            InputTextParentClass = "multi_value_field_wrapper",
            AncestorTag = "UL",
            AncestorClass = "multi_value_picker_list",
            ChildTag = "LI",
            ChildClass = "pickable_value",
        },
    };

    public DOMExtractorFrameworkFeatures GetFeatures() => DOMExtractorFrameworkFeatures.Controls;

    public Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
    {
        cache.Elements.ForEach(el =>
        {
            // Elements already claimed by a detector keep their classification, whether they were
            // claimed here or while another element was being handled.
            if (el.FrameworkInfo == null)
            {
                var props = el.GetFrameworkElementProperties<CoupaElementProperties>();

                // ElementTypeSource is set on the visited element even when the detector changed a
                // different one, as in the multiple-select chosen case.
                if (s_detectors.Any(d => d(cache, el, props)))
                {
                    el.ElementTypeSource = ElementTypeSource.Framework;
                }
            }
        });

        return Task.CompletedTask;
    }

    public Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Handles the chosen widget, which hides a native select behind a DIV whose id is the select's
    /// id plus "_chosen". Once the pair is found, the select is demoted to Undefined and claimed,
    /// even if false is returned later. For a single select, the combo role and value move onto the
    /// DIV; for a multiple select, they move onto the first text input inside the DIV, which then
    /// needs an extra click on select.
    /// </summary>
    private static bool DetectDivCoveredSelect(DOMCache cache, WebElementData el, CoupaElementProperties props)
    {
        if (el.Tag == "DIV" && !string.IsNullOrEmpty(el.Id) && el.Id.EndsWith("_chosen") && ClassContains(el.Class, "chosen-container"))
        {
            // Strips the suffix, so id "country_chosen" gives "country".
            var selectId = el.Id[..^"_chosen".Length];
            if (cache.TryGetElementById(selectId, out var select) && select.IsSelectByTag())
            {
                select.ElementType = UIElementType.Undefined;
                select.ElementTypeSource = ElementTypeSource.Framework;
                select.FrameworkInfo = CoupaFrameworkInfo.Default;

                if (select.IsMultiSelect)
                {
                    var target = GetInputTypeTextFrom(cache, el);

                    if (target != null)
                    {
                        target.ElementType = UIElementType.ComboBox;
                        target.InputValue = select.InputValue;
                        target.FrameworkInfo = new CoupaFrameworkInfo { RequiresAdditionalClickOnSelect = true };
                        // The anchor text is the input's own aria label; a null or empty label
                        // leaves no anchor.
                        SetLabel(target, target.AriaLabel);

                        return true;
                    }
                }
                else
                {
                    el.ElementType = UIElementType.ComboBox;
                    el.InputValue = select.InputValue;
                    el.FrameworkInfo = CoupaFrameworkInfo.Default;

                    return true;
                }
            }
        }
        else if (IsInputTypeText(el))
        {
            // A text input inside a single-select chosen drop container is ignored and claimed, so
            // the later detectors skip it.
            var ancestorDiv = cache.GetAncestors(el, e => e.Tag == "DIV" && ClassContains(e.Class, "chosen-drop") && ClassContains(e.Class, "chosen-container-single"))
                .FirstOrDefault();
            if (ancestorDiv != null)
            {
                el.Ignore();
                el.FrameworkInfo = CoupaFrameworkInfo.Default;

                return true;
            }

        }


        return false;
    }

    /// <summary>
    /// Account selectors rendered as a link-styled button or an account_wraper DIV become a
    /// ComboBox only when nested in a DIV with class form_element. The first LABEL under that DIV
    /// becomes the anchor; if there is no label, the element still becomes a combo, just without an
    /// anchor.
    /// </summary>
    private static bool DetectControlsTransformingIntoComboAtClick(DOMCache cache, WebElementData el, CoupaElementProperties props)
    {
        var isAccountHolder =
            el.IsButtonByTag()
            && ClassContains(el.Class, "buttonAsLink")
            && ClassContains(el.Class, "accountName");

        var isAccountWrapper =
            el.Tag == "DIV"
            && ClassContains(el.Class, "account_wraper");

        if (isAccountHolder || isAccountWrapper)
        {
            var formElement = GetFormElement(el, cache);

            if (formElement != null)
            {
                el.ElementType = UIElementType.ComboBox;
                el.FrameworkInfo = CoupaFrameworkInfo.Default;
                SetLabel(el, GetFirstLabel(formElement, cache));

                return true;
            }
        }

        return false;
    }

    private static bool DetectDivEmulatedMultiselect(DOMCache cache, WebElementData el, CoupaElementProperties props)
    {
        return GenericDetectInputTextAsMultiSelect(cache, el, MultiSelectType.DivEmulatedMultiselect);
    }

    private static bool DetectMultiValuePicker(DOMCache cache, WebElementData el, CoupaElementProperties props)
    {
        return GenericDetectInputTextAsMultiSelect(cache, el, MultiSelectType.MultiValuePicker);
    }

    private static bool DetectInputTypeTextAsCombobox(DOMCache cache, WebElementData el, CoupaElementProperties props)
    {
        // Runs last, so only elements that no other detector claimed reach it; inputs typed as
        // anything other than InputText or Undefined are left alone, as are those of empty size.
        if (el.ElementType == UIElementType.InputText || el.ElementType == UIElementType.Undefined)
        {
            if (IsInputTypeText(el) && !el.IsEmptySize && s_classesOfInputTypeTextAsCombo.Any(cls => ClassContains(el.Class, cls)))
            {
                el.ElementType = UIElementType.ComboBox;
                el.FrameworkInfo = CoupaFrameworkInfo.Default;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shared matcher for the two layouts in s_genericMultiSelects; each check returns false early,
    /// and nothing is changed until every check passes.
    /// </summary>
    private static bool GenericDetectInputTextAsMultiSelect(DOMCache cache, WebElementData inputText, MultiSelectType type)
    {
        if (!IsInputTypeText(inputText))
        {
            return false;
        }

        if (!s_genericMultiSelects.TryGetValue(type, out var multiSelect))
        {
            return false;
        }

        // The input text has to match the classes
        foreach (var cls in multiSelect.InputTextClasses)
        {
            if (!ClassContains(inputText.Class, cls))
            {
                return false;
            }
        }

        // Input text parent has to match
        if (!cache.TryGetParent(inputText, out var inputParent))
        {
            inputParent = null;
        }

        if (!string.IsNullOrEmpty(multiSelect.InputTextParentTag)
            && (inputParent == null
            || inputParent.Tag != multiSelect.InputTextParentTag))
        {
            return false;
        }
        if (!string.IsNullOrEmpty(multiSelect.InputTextParentClass))
        {
            if (inputParent == null || !ClassContains(inputParent.Class, multiSelect.InputTextParentClass))
            {
                return false;
            }
        }

        // Find our ancestor
        var ancestor = GetAncestorWithTagAndClass(inputText, cache, multiSelect.AncestorTag, multiSelect.AncestorClass);

        if (ancestor == null)
        {
            return false;
        }

        // Find all our children
        var children = cache.GetChildren(ancestor,
                c => c.Tag == multiSelect.ChildTag && ClassContains(c.Class, multiSelect.ChildClass))
            .Select(c => c.GetFrameworkElementProperties<CoupaElementProperties>()?.Value ?? "")
            .ToArray(); // fire LINQ enumeration

        inputText.ElementType = UIElementType.ComboBox;
        // Values "A" and "B" give "A, B"; an ancestor with no matching children still yields a
        // ComboBox with an empty value.
        inputText.InputValue = string.Join(", ", children);
        inputText.FrameworkInfo = CoupaFrameworkInfo.Default;

        return true;
    }

    private static bool ClassContains(string htmlClasses, string specificClass) => htmlClasses.ContainsValueBySeparator(specificClass, false);
    /// <summary>
    /// Both comparisons are ordinal and case-sensitive, so the tag must be "INPUT" in uppercase and
    /// the type exactly "text".
    /// </summary>
    private static bool IsInputTypeText(WebElementData el) => el.Tag == "INPUT" && el.Type == "text";

    private static WebElementData GetInputTypeTextFrom(DOMCache cache, WebElementData root)
        => cache.GetChildren(root, el => IsInputTypeText(el))
            .FirstOrDefault();

    private static WebElementData GetFormElement(WebElementData el, DOMCache cache)
        => GetAncestorDivWithClass(el, cache, "form_element");
    private static WebElementData GetAncestorDivWithClass(WebElementData el, DOMCache cache, string cls)
        => GetAncestorWithTagAndClass(el, cache, "DIV", cls);

    /// <summary>
    /// Takes the first ancestor GetAncestors yields that matches both the tag and the class.
    /// </summary>
    private static WebElementData GetAncestorWithTagAndClass(WebElementData el, DOMCache cache, string tag, string cls)
        => cache.GetAncestors(el, e => e.Tag == tag && ClassContains(e.Class, cls))
            .FirstOrDefault();

    private static WebElementData GetFirstLabel(WebElementData el, DOMCache cache)
        => cache.GetChildren(el, e => e.Tag == "LABEL")
        .FirstOrDefault();

    /// <summary>
    /// Anchors el to another element; it does nothing and returns false when either is null, and
    /// callers here ignore the result.
    /// </summary>
    private static bool SetLabel(WebElementData el, WebElementData label)
    {
        if (el == null || label == null)
        {
            return false;
        }

        el.AutoAnchor = new DOMAutoAnchor
        {
            Anchor = label,
            AnchorType = DOMAutoAnchorType.Framework
        };

        return true;
    }

    /// <summary>
    /// Text variant: anchors el by label text and leaves AutoAnchor unchanged for null or empty
    /// text.
    /// </summary>
    private static bool SetLabel(WebElementData el, string text)
    {
        if (el == null || string.IsNullOrEmpty(text))
        {
            return false;
        }

        el.AutoAnchor = new DOMAutoAnchor
        {
            Text = text,
            AnchorType = DOMAutoAnchorType.Framework
        };

        return true;
    }
}
