/*
 * Designer view model for deleting a file given either as a local resource or as a local path.
 * Initialization adds a placeholder and a menu that switches between the two inputs, and every
 * update sends the value through a helper that normalizes local paths.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;
using UiPath.Platform.ResourceHandling;
using System.ComponentModel.DataAnnotations;

using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal class DeleteViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Not [Required], unlike ResourceFile; it is the menu's alternative input.
        /// </summary>
        public DesignInArgument<string> Path { get; set; } = new DesignInArgument<string>();

        [Required]
        public DesignInArgument<ILocalResource> ResourceFile { get; set; } = new DesignInArgument<ILocalResource>();
        public DesignInArgument<bool> ContinueOnError { get; set; } = new DesignInArgument<bool>();

        public DeleteViewModel(IDesignServices services)
            : base(services)
        {
        }

        /// <summary>
        /// Only defers to the base; kept as an override point.
        /// </summary>
        protected override void InitializeModel()
        {
            base.InitializeModel();
        }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // IMPORTANT: Always await base.InitializeAsync(activityProperties) call before ModelItem initialization.
            await base.InitializeAsync(activityProperties);
            ResourceFile.Placeholder = UiPath_System_Activities.FilePlaceholder;
            // Labels pair with properties by position: ResourceFile gets the resource label and
            // Path gets the local-path label. The instance is not stored.
            new MenuActionsService(ModelItem, new DesignProperty[] { ResourceFile, Path },
                new string[] { UiPath_System_Activities.MenuActionResource, UiPath_System_Activities.MenuActionLocalPath });
        }

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // The helper receives the edited property name and nameof(Path) so it can tell a Path
            // edit apart from any other update.
            value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(Path), value);
            return base.UpdateAsync(propertyName, value);
        }
    }
}
