/*
 * Designer view model for reading a credential. It hides the credential-name and continue-on-error
 * options and gives the remaining properties a fixed panel order. The username and password
 * outputs are placed after the cache strategy.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.Storage;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class GetRobotCredentialViewModel : BaseAssetViewModel
    {
        public DesignOutArgument<string> Username { get; set; }
        public DesignOutArgument<SecureString> Password { get; set; }
        public DesignProperty<CacheStrategyEnum> CacheStrategy { get; set; }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Hide properties from designer
            CredentialName.IsVisible = false;
            ContinueOnError.IsVisible = false;

            // Resulting order: FolderPath 1, AssetName 2, TimeoutMS 3, CacheStrategy 4, Username
            // 5, Password 6. The base class sorts the properties by these values.
            int currentPropertyOrder = 1;

            // Modify browsable properties order
            FolderPath.OrderIndex = currentPropertyOrder++;
            AssetName.OrderIndex = currentPropertyOrder++;
            TimeoutMS.OrderIndex = currentPropertyOrder++;
            CacheStrategy.OrderIndex = currentPropertyOrder++;
            Username.OrderIndex = currentPropertyOrder++;
            Password.OrderIndex = currentPropertyOrder++;
        }
    }
}
