using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Services;
using Xunit;

namespace Enterprise.Tests.P239
{
    public class AutopilotContractsTests
    {
        [Fact]
        public async Task WorkflowModelCacheEndpointShakesHandsButHasNoModels()
        {
            IWorkflowModelCacheProjectEndpoint endpoint = new WorkflowModelCacheProjectEndpointNoOp();

            Assert.True(await endpoint.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "shell" })));
            await endpoint.OnConnectionEstablished();
            Assert.False(await endpoint.GetIsAvailable());
            Assert.Null(await endpoint.GetWorkflowModelsAsync("Main.xaml"));
            Assert.NotNull(await endpoint.RefreshConnectionStatus());
            Assert.False(((IUnderFeatureFlag)endpoint).IsFeatureFlagEnabled);
        }
    }
}
