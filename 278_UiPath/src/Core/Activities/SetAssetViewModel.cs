/*
 * Designer view model for writing an asset value. It hides the credential name and orders the
 * remaining properties for the designer panel.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.Storage;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class SetAssetViewModel : BaseAssetViewModel
    {
        public DesignInArgument<object> Value { get; set; }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Hide properties from designer
            CredentialName.IsVisible = false;

            // Resulting order: FolderPath 1, AssetName 2, Value 3, TimeoutMS 4, ContinueOnError 5.
            // The base class sorts by these values when listing browsable properties.
            int currentPropertyOrder = 1;

            // Modify browsable properties order
            FolderPath.OrderIndex = currentPropertyOrder++;
            AssetName.OrderIndex = currentPropertyOrder++;
            Value.OrderIndex = currentPropertyOrder++;
            TimeoutMS.OrderIndex = currentPropertyOrder++;
            ContinueOnError.OrderIndex = currentPropertyOrder++;
        }
    }
}
