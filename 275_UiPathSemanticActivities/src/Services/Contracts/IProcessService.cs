namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Starts programs for the services: a document is opened in the program that the system gives its kind.
    /// </summary>
    internal interface IProcessService
    {
        void OpenFile(string filePath);
    }
}
