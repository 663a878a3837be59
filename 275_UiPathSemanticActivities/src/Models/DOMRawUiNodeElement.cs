/*
 * Extends a raw UI node with DOM data. The numeric and DOM ids link each element to its parent.
 * Value, anchor type and the date-group flag are serialized; the auto anchor, web element and web
 * context are kept in memory only.
 */
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Models;

internal class DOMRawUiNodeElement : RawUiNodeElement
{
    [JsonIgnore]
    public DOMAutoAnchor DOMAutoAnchor { get; set; }

    [JsonIgnore]
    public WebElementData DOMElement { get; set; }

    [JsonIgnore]
    public WebContextData WebContextData { get; set; }

    public string Value { get; set; }

    public int ParentId { get; set; }

    public int Id { get; set; }

    public string DOMParentId { get; set; }

    public string DOMId { get; set; }

    public AutoAnchorType AnchorType { get; set; }

    public bool IsDateGroupRefElement { get; set; }

    /// <summary>
    /// Computed and not serialized; true only for radio buttons and checkboxes.
    /// </summary>
    [JsonIgnore]
    public bool IsRadioOrCheckbox => ElementType is UIAutomationNext.Enums.UIElementType.RadioButton or UIAutomationNext.Enums.UIElementType.Checkbox;
}
