namespace UiPath.Orchestrator.Core.DirectoryService
{
    /// <summary>
    /// How a directory's user names ("name@domain") and login names ("domain\name") are built and
    /// read.
    /// </summary>
    public interface IDirectoryProtocol
    {
        string GetUserName(string domain, string name);

        string GetLoginName(string domain, string name);

        (string, string) ParseUserName(string input);

        (string, string) ParseLoginName(string input);

        bool TryParseUserName(string input, out string domain, out string name);

        bool TryParseLoginName(string input, out string domain, out string name);
    }
}
