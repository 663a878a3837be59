/*
 * Replaces the username and password of a named Orchestrator credential asset. All three inputs
 * must be non-empty; the asset is fetched by name, updated locally with a new Credential and the
 * robot key, and pushed back only if that update succeeds. It mirrors SetAsset with the type test
 * inverted, so only credential assets are accepted.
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
    public class SetCredential : BaseOrchestratorClientActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> CredentialName { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> UserName { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Password { get; set; }

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient,
            AsyncCodeActivityContext context, CancellationToken ct)
        {
            // Arguments are checked in the order name, username, password, and the first missing
            // one names the exception, so an empty password is also rejected.
            var credentialName = CredentialName.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(CredentialName));
            var username = UserName.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(UserName));
            var password = Password.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(Password));

            var newCredential = new Credential()
            {
                Username = username,
                Password = password
            };
            await SetCredentialValue(orchestratorClient, credentialName, newCredential, ct);
        }

        internal async Task SetCredentialValue(OrchestratorActivitiesClient orchestratorClient,
            string credentialName, Credential newCredential, CancellationToken ct)
        {
            var asset = await orchestratorClient.ResolveAsset(credentialName, ct);
            var updatedAsset = false;
            // Any other asset type keeps updatedAsset false and ends in InvalidCastException, as
            // does a false result from UpdateAssetLocally; nothing is pushed then.
            if (asset.ValueType == AssetDtoValueType.Credential)
            {
                updatedAsset = asset.UpdateAssetLocally(newCredential, orchestratorClient.RobotKey);
            }

            if (updatedAsset)
            {
                // Only after a successful local update is the asset sent to Orchestrator.
                await orchestratorClient.PushAssetToOrchestrator(asset, ct);
            }
            else
            {
                throw new InvalidCastException(
                    string.Format(Resources.InvalidAssetType, asset.Name));
            }
        }
    }
}
