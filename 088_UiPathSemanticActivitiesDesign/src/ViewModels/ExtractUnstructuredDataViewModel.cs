/*
 * Empty subclass of ActivityViewModel that inherits all of its behavior unchanged.
 */
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.Semantic.Activities.Design.ViewModels;

internal class ExtractUnstructuredDataViewModel :
    ActivityViewModel
{
}
