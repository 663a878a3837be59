namespace UiPath.Studio.Contracts
{
    /// <summary>How the user works with autopilot: the panel of cards, the chat, or the panel offered
    /// with a quick switch to the chat.</summary>
    public enum AutopilotExperience
    {
        Panel,
        Chat,
        QuickSwitch
    }
}
