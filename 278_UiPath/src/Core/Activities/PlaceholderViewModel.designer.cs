using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities;

internal class PlaceholderViewModel : DesignPropertiesViewModel
{
    public DesignProperty<string> Description { get; set; }
}
