/*
 * Holds localization switches and the enabled-languages string as plain settable properties with
 * no logic.
 */
namespace UiPath.Orchestrator.Core.Localization
{
    public class LocalizationSettings
    {
        public bool Enabled { get; set; }

        public bool DebugEnabled { get; set; }

        public string EnabledLanguages { get; set; }
    }
}
