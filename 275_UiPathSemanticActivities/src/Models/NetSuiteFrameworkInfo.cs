/*
 * Pairs a NetSuite select type with an input type, as framework info a UI node element can carry.
 */
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class NetSuiteFrameworkInfo : IDOMFrameworkInfo
{
    public NetSuiteSelectType SelectType { get; set; }

    public NetSuiteInputType InputType { get; set; }
}
