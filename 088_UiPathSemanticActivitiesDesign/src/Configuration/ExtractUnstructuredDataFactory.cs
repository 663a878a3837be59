using System.ComponentModel;
using UiPath.UIAutomationNext.Attributes;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Design.Configuration
{
    /// <inheritdoc />
    [ActivityFiltering(ActivityFilterType.Other)]
    [Browsable(false)]
    public class ExtractUnstructuredDataFactory : ActivityBaseFactory<ExtractUnstructuredData>
    {
    }
}
