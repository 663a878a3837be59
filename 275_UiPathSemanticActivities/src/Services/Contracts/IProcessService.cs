namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Starts programs for the services: a document is opened in the program that the system gives its kind.
    /// </summary>
    internal interface IProcessService
    {
        void OpenFile(string filePath);

        /// <summary>Starts a program, a document or a link (through the shell) with the arguments (none when null).</summary>
        void LaunchProcess(string path, string arguments);
    }
}
