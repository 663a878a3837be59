/*
 * Defines selection modes and settable feature toggles; every flag defaults to false except
 * DisableAnchorSelectionMode, which starts true.
 */
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.ValidationStation.DTO.Customization
{
    /// <summary>
    /// Numbering starts at 1, so the zero default of SelectionMode names no member.
    /// </summary>
    public enum SelectionMode
    {
        Tokens = 1,
        Area = 2,
        UserChoice = 3
    }

    public class FeatureCustomization
    {
        public bool DisableLanguageSelection { get; set; }
        public SelectionMode DefaultSelectionMode { get; set; } = SelectionMode.Tokens;
        public bool DisableAnchorSelectionMode { get; set; } = true;
        public bool DisableReportException { get; set; }
        public bool DisableFieldCrops { get; set; }
        public bool HideConfidence { get; set; }
    }
}
