namespace UiPath.Orchestrator.Core.Model.Commands
{
    /// <summary>
    /// The command that tells a robot to start a process, with the credentials to run it under.
    /// </summary>
    public class StartProcessCommand
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string CredentialType { get; set; }
    }
}
