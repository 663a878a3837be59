using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Properties;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Core.Activities;

[ExcludeFromCodeCoverage]
internal class PathExistsViewModel : DesignPropertiesViewModel
{
    public DesignProperty<PathType> PathType { get; set; } = new DesignProperty<PathType>();
    public DesignInArgument<string> Path { get; set; } = new DesignInArgument<string>();
    public DesignOutArgument<bool> Exists { get; set; } = new DesignOutArgument<bool>();
    public DesignOutArgument<ILocalResource> Resource { get; set; } = new DesignOutArgument<ILocalResource>();
    public PathExistsViewModel(IDesignServices services) : base(services)
    {
    }
}
