/*
 * Adds a File input typed ILocalResource. It pairs File and FileName through MenuActionsService,
 * so only one is visible at a time, with File as the default. The service needs no stored
 * reference because its handlers are attached to the properties' menu actions.
 */
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Properties;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal abstract class TextActivityWithEncodingAndLocalResourceViewModel : TaskAsyncCodeActivityWithEncodingViewModel
    {
        public DesignInArgument<ILocalResource> File { get; set; }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            new MenuActionsService(ModelItem, new DesignProperty[] { File, FileName },
                new[] { UiPath_System_Activities.MenuActionResource, UiPath_System_Activities.MenuActionLocalPath });
        }
    }
}
