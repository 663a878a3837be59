namespace UiPath.Orchestrator.Resources.Server
{
    /// <summary>
    /// The server's texts. Their resource files are not in the sources: these are plain English
    /// texts, only those that the built parts name.
    /// </summary>
    public class Resource
    {
        public static string Auth_PasswordsDontMatch => "The passwords do not match.";
    }
}
