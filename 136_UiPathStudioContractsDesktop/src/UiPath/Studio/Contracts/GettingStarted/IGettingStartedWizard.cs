namespace UiPath.Studio.Contracts.GettingStarted
{
    /// <summary>
    /// The first-run wizard: signing in and connecting to a server.
    /// </summary>
    public interface IGettingStartedWizard
    {
        /// <summary>Opens the wizard at the sign-in page.</summary>
        void Open();

        void ShowConnectToOrchestratorDialog();

        /// <summary>Shows the sign-in page; true once the user signed in.</summary>
        bool? ShowSignInDialog(bool isFirstRun);
    }
}
