/*
 * Maps control type strings to UI element kinds and sub-kinds so a control can be classified by
 * its type. MatchData starts with a built-in table that its setter can replace, and
 * GetTableControlType searches whichever table is current.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

internal class NetSuiteConfig
{
    /// <summary>
    /// Each row sets only the sub-kind that applies to it, and the other sub-kinds keep their enum
    /// defaults; the checkbox row, for example, leaves all three at their defaults.
    /// </summary>
    public NetSuiteMatchData[] MatchData { get; set; } =
    {
        new() { ControlType = "table", ElementType = UIElementType.ComplexTable },
        new() { ControlType = "text", ElementType = UIElementType.Input, InputType = NetSuiteInputType.Simple },
        new() { ControlType = "address", ElementType = UIElementType.Input, InputType = NetSuiteInputType.Simple },

        new() { ControlType = "select", ElementType = UIElementType.ItemList, SelectType = NetSuiteSelectType.Select },
        new() { ControlType = "popupselect", ElementType = UIElementType.ItemList, SelectType = NetSuiteSelectType.PopupSelect },
        new() { ControlType = "multiselect", ElementType = UIElementType.ItemList, SelectType = NetSuiteSelectType.MultiSelect },

        new() { ControlType = "date", ElementType = UIElementType.Input, DateTimeType = DateTimeType.Date },
        new() { ControlType = "timeofday", ElementType = UIElementType.Input, DateTimeType = DateTimeType.Date },

        new() { ControlType = "textarea", ElementType = UIElementType.Input, InputType = NetSuiteInputType.Simple },
        new() { ControlType = "richtext", ElementType = UIElementType.Input, InputType = NetSuiteInputType.RichText },

        new() { ControlType = "checkbox", ElementType = UIElementType.Checkbox },
    };

    public string GetTableControlType()
    {
        // Returns the first ComplexTable row's control type: "table" with the defaults, or null
        // when no row is a ComplexTable.
        return MatchData.FirstOrDefault(e => e.ElementType == UIElementType.ComplexTable)?.ControlType;
    }

}

/// <summary>
/// One table row: a control type string, its element kind, and the optional date, select and input
/// sub-kinds.
/// </summary>
internal class NetSuiteMatchData
{
    public string ControlType { get; set; }
    public UIElementType ElementType { get; set; }
    public DateTimeType DateTimeType { get; set; }
    public DateTimeComponentType DateTimeComponentType { get; set; }
    public NetSuiteSelectType SelectType { get; set; }
    public NetSuiteInputType InputType { get; set; }
}
