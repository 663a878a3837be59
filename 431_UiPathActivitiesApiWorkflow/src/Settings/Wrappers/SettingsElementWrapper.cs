/*
 * Provides the key shared by every settings wrapper.
 */
using System;
using UiPath.Studio.Api.Shared.Settings.Interfaces;

namespace UiPath.Activities.Api.Workflow.Settings.Wrappers
{
    [Serializable]
    public class SettingsElementWrapper : ISettingsElement
    {
        public string Key { get; set; }
    }
}
