/*
 * Four flags that say which kinds of data a connector syncs: requirements, defects, test cases and
 * executions. ConnectorPlugin.GetDefaultCapabilities returns the initial set.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using StringEnumConverter = Newtonsoft.Json.Converters.StringEnumConverter;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract
{
    public class Capabilities
    {
        public bool SyncRequirements { get; set; }

        public bool SyncDefects { get; set; }

        public bool SyncTestCases { get; set; }

        public bool SyncExecutions { get; set; }
    }
}
