using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector
{
    /// <summary>
    /// Shared description of the Xray connectors (server and cloud): each derived connector gives
    /// its type, display name, description and the fields of its connection form.
    /// </summary>
    public abstract class XRayConnectorBase : ConnectorPlugin
    {
        public override string Name => DisplayName;

        public override string DisplayName => XRayConnectorConstants.ConnectorType;

        public override string Image => string.Empty;

        /// <summary>
        /// Xray holds test cases and their executions, so those two syncs start enabled.
        /// </summary>
        public override Capabilities GetDefaultCapabilities() => new Capabilities
        {
            SyncTestCases = true,
            SyncExecutions = true
        };

        /// <summary>
        /// Form fields keyed by their JSON name; a new dictionary on each call.
        /// </summary>
        public abstract IReadOnlyDictionary<string, FormFieldDto> GetFormFields();

        public override IEnumerable<FormFieldDto> GetDefaultConfiguration() =>
            GetFormFields().Values.OrderBy(f => f.DisplayOrder).ToList();
    }
}
