/*
 * Exposes the activity mocking sync service through a proxy whose inner service is reached through
 * the base class and the app-domain controller. CanMock and both sync calls are forwarded to that
 * inner service, while IsMock is answered from the local mocking settings service.
 */
using System.Collections.Generic;

using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Proxies
{
    internal class ActivityMockingServiceProxy : MarshalByRefServiceProxyBase<IActivityMockingSyncService>, IActivityMockingSyncService, IMockingService
    {
        private readonly IMockingSettingsService _mockingSettingsService;

        public ActivityMockingServiceProxy(
            IAppDomainController appDomainController,
            IMockingSettingsService mockingSettingsService)
            : base(appDomainController)
        {
            _mockingSettingsService = mockingSettingsService;
        }

        public bool CanMock() => InnerService.CanMock();

        /// <summary>
        /// This is answered from local settings and never goes through InnerService.
        /// </summary>
        public bool IsMock(string filePath) => _mockingSettingsService.IsMock(filePath);

        public void SyncAllMocksForWorkflow(string workflowPath, IEnumerable<string> mockPaths) => InnerService.SyncAllMocksForWorkflow(workflowPath, mockPaths);

        public void SyncMockWithWorkflow(string workflowPath, string mockPath) =>
            InnerService.SyncMockWithWorkflow(workflowPath, mockPath);

        protected override void OnAfterConnectToInnerService()
        {
            (InnerService as IDuplexService<IActivityMockingSyncService>)?.Connect(this);
            base.OnAfterConnectToInnerService();
        }
    }
}
