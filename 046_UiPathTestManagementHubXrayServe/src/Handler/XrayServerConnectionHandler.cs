/*
 * Handles connector lifecycle events for Xray Server by passing the mapper, the connection,
 * test-case and test-execution services, and the server connector factory to the shared handler
 * base. The plugin initializer registers it for ConnectorCreated and ConnectorDeleted events.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.XRay.Connector.Handler;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XrayServer.Connector.Services.Impl;

namespace UiPath.TestManagementHub.XrayServer.Connector.Handler
{
    public class XrayServerConnectionHandler : XRayConnectionHandlerBase
    {
        public XrayServerConnectionHandler(
            IMapper mapper,
            IXRayConnectionService connectionService,
            IXRayTestCaseService testCaseService,
            IXRayTestExecutionFacade testExecutionFacade,
            XrayServerConnectorFactory xrayServerConnectorFactory) : base(mapper, connectionService, testCaseService, testExecutionFacade, xrayServerConnectorFactory)
        {
        }

        /// <summary>
        /// Gives the base class the XrayServer connector type.
        /// </summary>
        protected override ConnectorType ConnectorType => ConnectorType.XrayServer;
    }
}
