/*
 * Design-time view model for a file-extraction activity that exposes its inputs (file,
 * destination, password, code page, options) and outputs as design properties. After base
 * initialization it attaches menu actions for choosing a resource or a local path on File and
 * FileToExtract. Every property update first passes through LocalResourceHelper, so a local path
 * entered for FileToExtract can be normalized before the base class stores it.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.IO;
using UiPath.Core.Activities;

using UiPath.Activities.System.Encode;
using UiPath.Activities.System.Properties;

using UiPath.Platform.ResourceHandling;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ExtractFilesViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<string> FileToExtract { get; set; }

        [Required]
        public DesignInArgument<IResource> File { get; set; }

        public DesignInArgument<string> DestinationFolder { get; set; }

        public DesignProperty<bool> ExtractToADedicatedFolder { get; set; }

        public DesignInArgument<string> Password { get; set; }

        public DesignProperty<CodePages> CodePage { get; set; }

        public bool SkipUnsupportedFiles { get; set; }

        public DesignOutArgument<DirectoryInfo> DestinationFolderInfo { get; set; }

        public DesignOutArgument<ILocalResource[]> Content { get; set; }

        public ExtractFilesViewModel(IDesignServices services) : base(services)
        {
        }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // The service is created only after base initialization, and its instance is
            // discarded; it receives File and FileToExtract together with the resource and
            // local-path menu labels.
            _ = new MenuActionsService(ModelItem, new DesignProperty[] { File, FileToExtract }, new[] { UiPath_System_Activities.MenuActionResource, UiPath_System_Activities.MenuActionLocalPath });
        }

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(FileToExtract), value);
            return base.UpdateAsync(propertyName, value);
        }
    }
}
