/*
 * Holds string constants that identify special connection entries. Each nameof-based value equals
 * its own constant name, so SeparatorId holds "SeparatorId".
 */
namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Models
{
    internal static class WellKnownConnectionIds
    {
        public const string DefaultConnectionID = "";
        public const string SeparatorId = nameof(SeparatorId);
        public const string AddConnectionId = nameof(AddConnectionId);
        public const string ManageConnectionsID = nameof(ManageConnectionsID);
    }
}
