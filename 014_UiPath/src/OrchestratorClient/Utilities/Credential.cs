/*
 * Holds the username and password pair that credential assets read and write.
 */
namespace UiPath.OrchestratorClient.Utilities
{
    public class Credential
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
