/*
 * Design-time view model for reading a storage file as text, adding an encoding input and a string
 * result to the inherited storage and file properties.
 */
using System.Activities.DesignViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.Core.Activities.Storage;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ReadStorageTextViewModel : BaseStorageWithFileActivityViewModel
    {
        public DesignOutArgument<string> Result { get; set; }

        public DesignInArgument<string> Encoding { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Result, the only output, is placed last, after the timeout and error settings.
            FolderPath.OrderIndex = 1;
            StorageBucketName.OrderIndex = 2;
            Path.OrderIndex = 3;
            Encoding.OrderIndex = 4;
            TimeoutMS.OrderIndex = 5;
            ContinueOnError.OrderIndex = 6;
            Result.OrderIndex = 7;
        }
    }
}
