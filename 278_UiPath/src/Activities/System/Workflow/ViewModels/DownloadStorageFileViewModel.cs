/*
 * Designer view model for downloading a file from a storage bucket; folder, bucket and file
 * auto-complete come from the base, and it adds a local destination and a resource output.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Activities.DesignViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class DownloadStorageFileViewModel : BaseStorageWithFileActivityViewModel
    {
        public DesignInArgument<string> Destination { get; set; }

        /// <summary>
        /// Receives the downloaded file as a local resource.
        /// </summary>
        public DesignOutArgument<Platform.ResourceHandling.ILocalResource> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // IMPORTANT: Always await base.InitializeAsync(activityProperties) call before ModelItem initialization.
            await base.InitializeAsync(activityProperties);

            // Inputs follow the lookup chain of folder, bucket and file, then destination and
            // execution settings, with the output listed last.
            FolderPath.OrderIndex = 1;
            StorageBucketName.OrderIndex = 2;
            Path.OrderIndex = 3;
            Destination.OrderIndex = 4;
            TimeoutMS.OrderIndex = 5;
            ContinueOnError.OrderIndex = 6;
            Result.OrderIndex = 7;
        }
    }
}
