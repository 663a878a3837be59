/*
 * Designer view model for copying a file; Path and Destination carry [Required], and
 * InitializeAsync fixes the field order in the properties panel.
 */
using UiPath.Activities.System.Properties;
using UiPath.Platform.ResourceHandling;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class CopyFileViewModel : DesignPropertiesViewModel
    {

        [Required]
        public DesignInArgument<string> Path { get; set; }
        [Required]
        public DesignInArgument<string> Destination { get; set; }
        public DesignInArgument<bool> ContinueOnError { get; set; }
        public DesignProperty<bool> Overwrite { get; set; }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // Counter yields Path 1, Destination 2, Overwrite 3, ContinueOnError 4; the last uses
            // i without incrementing, so a new field goes into this sequence.
            int i = 1;
            Path.OrderIndex = i++;
            Destination.OrderIndex = i++;
            Overwrite.OrderIndex = i++;
            ContinueOnError.OrderIndex = i;
        }
    }
}
