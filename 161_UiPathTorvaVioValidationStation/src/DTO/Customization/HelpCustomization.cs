/*
 * Immutable holder for help settings: explanation text, whether it shows on startup, and which
 * hotkey dialog groups to hide.
 */
namespace UiPath.TorvaVio.ValidationStation.DTO.Customization
{ 
  internal class HelpCustomization
  {
    /// <summary>
    /// Arguments are stored unchecked.
    /// </summary>
    public HelpCustomization(string explanationText, bool showOnStartup, string[] hideHotkeyDialogGroups)
    {
      ExplanationText = explanationText;
      ShowExplanationOnStartup = showOnStartup;
      HideHotkeyDialogGroups = hideHotkeyDialogGroups;
    }

    public string ExplanationText { get; }
    public bool ShowExplanationOnStartup { get; }
    public string[] HideHotkeyDialogGroups { get; }
  }
}
