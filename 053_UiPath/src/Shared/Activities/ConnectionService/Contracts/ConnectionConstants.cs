/*
 * Defines one shared string constant for use by connection-service contract code.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    internal class ConnectionConstants
    {
        public const string Connection = "Connection";
    }
}
