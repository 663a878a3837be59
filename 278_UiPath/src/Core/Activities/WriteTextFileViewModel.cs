/*
 * Write-text-file view model that adds a Text input and gives the inherited File property a
 * placeholder.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class WriteTextFileViewModel : TextActivityWithEncodingAndLocalResourceViewModel
    {
        public DesignInArgument<string> Text { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // The placeholder is set before base initialization runs, so it is already in place
            // while that initialization executes.
            File.Placeholder = UiPath_System_Activities.FilePlaceholder;
            return base.InitializeAsync(activityProperties);
        }
    }
}
