/*
 * Copies a settings editor's key, label and description into a serializable wrapper, and turns its
 * control description into the matching control wrapper.
 */
using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers;
using UiPath.Studio.Api.Shared.Controls.Interfaces.Base;
using UiPath.Studio.Api.Shared.Settings.Interfaces;

namespace UiPath.Activities.Api.Workflow.Settings.Wrappers
{
    [Serializable]
    public class SettingsEditorControlWrapper : SettingsControlBaseWrapper, ISettingsEditorControl
    {
        public IControlDescriptionBase Control { get; set; }

        public string Description { get; set; }

        public string Label { get; set; }

        public override void InitFrom(Studio.Activities.Api.Settings.SettingsControlBase control)
        {
            base.InitFrom(control);

            if (control is Studio.Activities.Api.Settings.SettingsEditorControl editorControl)
            {
                // ControlWrapperSelector returns null for control types it does not recognise, so
                // Control can be null after initialisation.
                Control = new ControlWrapperSelector().Wrap(editorControl.Control);
                Key = editorControl.Key;
                Label = editorControl.Label;
                Description = editorControl.Description;
            }
        }
    }
}
