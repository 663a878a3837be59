/*
 * Holds one matching rule: the raw SAP element type strings in Values, the UI element type the
 * rule applies to, and its date/time classification.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Models;

internal record SapAttributeMatching
{
    public string[] Values { get; set; }
    public UIElementType ElementType { get; set; }
    public DateTimeType DateTimeType { get; set; }
    public DateTimeComponentType DateTimeComponentType { get; set; }
}
