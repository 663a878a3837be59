// Stand-in for the texts of the robot service's client library: the connection checks' messages
// that the service shows (plain English texts written for them).
namespace UiPath.Service.Api.Properties
{
    public static class Resources
    {
        public static string OrchestratorAndKeyRequired => "Both the server address and the machine key are required.";

        public static string ConnectionStringRequired => "A connection string is required.";
    }
}
