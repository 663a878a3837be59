using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// One plug-in setting to store, named as the settings' property.
    /// </summary>
    [Serializable]
    public class SerializableWorkflowPluginSettingsSaveRequest
    {
        public string SettingName { get; set; }

        public object SettingValue { get; set; }
    }
}
