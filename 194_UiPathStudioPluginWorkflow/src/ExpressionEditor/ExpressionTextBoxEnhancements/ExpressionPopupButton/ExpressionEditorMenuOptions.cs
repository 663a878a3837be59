/*
 * Settable options for the expression popup menu: display flags, a target type override and a menu
 * location. Every flag starts false except ShowTools, ShowIterator, ShowCard and ShowInjected,
 * which start true. TargetTypeOverride starts null and Location starts at its enum's default
 * value.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ExpressionEditorMenuOptions
    {
        public bool ShowAdvancedEditor { get; set; }
        public bool ShowTextComposer { get; set; }
        public bool ShowConditionBuilder { get; set; }
        public bool ShowNumericEditor { get; set; }
        public bool ShowColorPicker { get; set; }
        public bool ShowDateTimePicker { get; set; }
        public bool ShowOffSetPicker { get; set; }
        public bool ShowTimeSpanPicker { get; set; }
        public bool ShowUseSavedValues { get; set; }
        public bool ShowSaveForLater { get; set; }
        public bool ShowVariables { get; set; }
        public bool ShowCreateVariable { get; set; }
        public bool ShowClear { get; set; }
        public bool HideDynamicValues { get; set; }
        public Type TargetTypeOverride { get; set; }
        public ExpressionEditorMenuLocation Location { get; set; }
        public bool ShowContextItems { get; set; }
        public bool InlineOptionOnly { get; set; }
        public bool ShowToolItemsOnly { get; set; }
        public bool ShowExternalTools { get; set; }

        /// <summary>
        /// A new instance has these four set to true, so callers must clear them explicitly.
        /// </summary>
        public bool ShowTools { get; set; } = true;
        public bool ShowIterator { get; set; } = true;
        public bool ShowCard { get; set; } = true;
        public bool ShowInjected { get; set; } = true;
    }
}
