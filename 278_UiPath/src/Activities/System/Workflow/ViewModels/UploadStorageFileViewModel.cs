/*
 * Sets up the designer model for uploading a file to a storage bucket, where the file comes from
 * either a resource argument or a local path. After base initialization it fixes the display order
 * and links the two file inputs through a menu. Every property update has its value passed through
 * local path normalization before the base class applies it.
 */
using System;
using System.Activities.DesignViewModels;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class UploadStorageFileViewModel : BaseStorageActivityViewModel
    {
        public DesignInArgument<string> Destination { get; set; }

        public DesignInArgument<string> Path { get; set; }

        [global::System.ComponentModel.DataAnnotations.Required]
        public DesignInArgument<IResource> FileResource { get; set; }

        public override async ValueTask InitializeAsync(global::System.Collections.Generic.IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // The post-increments number the properties 0 to 6 in the order listed, with
            // FolderPath first and ContinueOnError last.
            var index = 0;
            FolderPath.OrderIndex = index++;
            StorageBucketName.OrderIndex = index++;
            FileResource.OrderIndex = index++;
            Path.OrderIndex = index++;
            Destination.OrderIndex = index++;
            TimeoutMS.OrderIndex = index++;
            ContinueOnError.OrderIndex = index++;

            new MenuActionsService(ModelItem, new DesignProperty[] { FileResource, Path }, new string[] { UiPath_System_Activities.MenuActionResource, UiPath_System_Activities.MenuActionLocalPath });
        }

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(Path), value);

            return base.UpdateAsync(propertyName, value);
        }
    }
}
