using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities;

[ExcludeFromCodeCoverage]
internal class ReadTextFileViewModel : TextActivityWithEncodingAndResourceViewModel
{
    public DesignOutArgument<string> Content { get; set; }
    public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        File.Placeholder = UiPath_System_Activities.FilePlaceholder;
        return base.InitializeAsync(activityProperties);
    }
}
