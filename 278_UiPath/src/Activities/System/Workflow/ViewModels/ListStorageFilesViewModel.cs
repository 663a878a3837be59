/*
 * Design-time view model for listing files in a storage bucket. It adds directory, filter,
 * recursion and result properties to the inherited storage ones and fixes their display order
 * after base initialization.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

using UiPath.Core.Activities.Storage;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ListStorageFilesViewModel : BaseStorageActivityViewModel
    {
        public DesignInArgument<bool> Recursive { get; set; }

        public DesignInArgument<string> Filter { get; set; }

        public DesignInArgument<string> Directory { get; set; }

        public DesignOutArgument<IEnumerable<StorageFileInfo>> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            //The Recursive Widget is Nullable
            Recursive.Widget = new DefaultWidget
            {
                Type = "NullableBoolean",
                Metadata = new Dictionary<string, string>()
            };

            // Indexes are plain assignments, so the last one wins: Result ends at 8, not 6, and
            // Recursive and TimeoutMS both end at 5.
            FolderPath.OrderIndex = 1;
            StorageBucketName.OrderIndex = 2;
            Directory.OrderIndex = 3;
            Filter.OrderIndex = 4;
            Recursive.OrderIndex = 5;
            Result.OrderIndex = 6;
            TimeoutMS.OrderIndex = 5;
            ContinueOnError.OrderIndex = 7;
            Result.OrderIndex = 8;
        }
    }
}
