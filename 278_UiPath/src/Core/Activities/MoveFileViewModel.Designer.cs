using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Core.Activities;

[ExcludeFromCodeCoverage]
internal class MoveFileViewModel : DesignPropertiesViewModel
{
    public DesignInArgument<string> Path { get; set; }
    public DesignInArgument<IResource> PathResource { get; set; }
    public DesignInArgument<string> Destination { get; set; }
    public DesignInArgument<IResource> DestinationResource { get; set; }
    public DesignProperty<bool> Overwrite { get; set; }
    public DesignInArgument<bool> ContinueOnError { get; set; }
    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        await base.InitializeAsync(activityProperties);

        var menuActions = new[]
        {
            UiPath_System_Activities.MenuActionResource,
            UiPath_System_Activities.MenuActionLocalPath
        };

        var _ = new MenuActionsService(ModelItem, new DesignProperty[] { PathResource, Path }, menuActions);
        _ = new MenuActionsService(ModelItem, new DesignProperty[] { DestinationResource, Destination }, menuActions);
    }

    public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
    {
        value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(Path), value);
        value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(Destination), value);
        return base.UpdateAsync(propertyName, value);
    }
}
