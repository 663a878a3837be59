/*
 * Shared key for the connection entry.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    internal static class ConnectionConstants
    {
        public const string Connection = "Connection";
    }
}
