/*
 * Sets up the designer model for writing text to a file in a storage bucket, adding path, text and
 * encoding inputs and fixing the display order once base initialization has run.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Threading.Tasks;
using UiPath.Core.Activities.Storage;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class WriteStorageTextViewModel : BaseStorageActivityViewModel
    {
        public DesignInArgument<string> Path { get; set; }

        public DesignInArgument<string> Text { get; set; }

        public DesignInArgument<string> Encoding { get; set; }

        public override async ValueTask InitializeAsync(global::System.Collections.Generic.IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Fixed indexes 1 to 7 put folder and bucket first, then path, text and encoding, with
            // timeout and error handling last.
            this.FolderPath.OrderIndex = 1;
            this.StorageBucketName.OrderIndex = 2;
            this.Path.OrderIndex = 3;
            this.Text.OrderIndex = 4;
            this.Encoding.OrderIndex = 5;
            this.TimeoutMS.OrderIndex = 6;
            this.ContinueOnError.OrderIndex = 7;
        }
    }
}
