/*
 * Designer view model for deleting a file from a storage bucket; it reuses the folder, bucket and
 * file auto-complete from its base and only sets the field order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Activities.DesignViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class DeleteStorageFileViewModel : BaseStorageWithFileActivityViewModel
    {
        public DeleteStorageFileViewModel(IDesignServices services)
            : base(services)
        {
        }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // IMPORTANT: Always await base.InitializeAsync(activityProperties) call before ModelItem initialization.
            await base.InitializeAsync(activityProperties);

            // The order follows the lookup chain: folder picks buckets, bucket picks files, then
            // timeout and error handling.
            FolderPath.OrderIndex = 1;
            StorageBucketName.OrderIndex = 2;
            Path.OrderIndex = 3;
            TimeoutMS.OrderIndex = 4;
            ContinueOnError.OrderIndex = 5;
        }
    }
}
