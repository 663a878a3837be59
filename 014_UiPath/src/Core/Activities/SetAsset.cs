/*
 * Updates the value of a named Orchestrator asset that is not a credential. The asset is fetched
 * by name, changed locally with the robot key, and pushed back only if the local update reports
 * success; otherwise the activity fails with InvalidCastException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Properties;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;
using UiPath.OrchestratorClient.Utilities;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public class SetAsset : BaseOrchestratorClientActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> AssetName { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<object> Value { get; set; }

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient,
            AsyncCodeActivityContext context, CancellationToken ct)
        {
            // Value is checked before AssetName, so when both are missing the error names Value.
            var value = Value.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(Value));
            var assetName = AssetName.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(AssetName));

            await SetAssetValue(orchestratorClient, assetName, value, ct);
        }

        internal async Task SetAssetValue(OrchestratorActivitiesClient orchestratorClient, string assetName,
            object valueToSet, CancellationToken ct)
        {
            var asset = await orchestratorClient.ResolveAsset(assetName, ct);
            var updatedAsset = false;
            // Credential assets are skipped, leaving updatedAsset false, so they always end in the
            // InvalidCastException below; SetCredential handles that type.
            if (asset.ValueType != AssetDtoValueType.Credential)
            {
                updatedAsset = asset.UpdateAssetLocally(valueToSet, orchestratorClient.RobotKey);
            }

            if (updatedAsset)
            {
                await orchestratorClient.PushAssetToOrchestrator(asset, ct);
            }
            else
            {
                // The same exception covers a false result from UpdateAssetLocally, and nothing is
                // pushed in either case.
                throw new InvalidCastException(
                    string.Format(Resources.InvalidAssetType, asset.Name));
            }
        }
    }
}
