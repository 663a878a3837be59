/*
 * Handles ConnectorCreated and ConnectorDeleted events, as registered by the plugin initializer,
 * by reusing XRayConnectionHandlerBase. The constructor passes the mapper, the connection, test
 * case and execution services and the Xray Cloud connector factory to the base, and ConnectorType
 * names the connector kind.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Handler;
using UiPath.TestManagementHub.XrayCloud.Connector.Services.Impl;

namespace UiPath.TestManagementHub.XrayCloud.Connector.Handler
{
    public class XrayCloudConnectionHandler : XRayConnectionHandlerBase
    {
        public XrayCloudConnectionHandler(IMapper mapper, IXRayConnectionService connectionService, IXRayTestCaseService testCaseService, IXRayTestExecutionFacade testExecutionFacade, XrayCloudConnectorFactory xrayCloudConnectorFactory)
            : base(mapper, connectionService, testCaseService, testExecutionFacade, xrayCloudConnectorFactory)
        {
        }
        protected override ConnectorType ConnectorType => ConnectorType.XrayCloud;
    }
}
