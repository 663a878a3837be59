/*
 * A serializable container that carries a workflow plugin settings result.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    [Serializable]
    public class SerializableWorkflowPluginSettingsRequest
    {
        public IWorkflowPluginSettingsResult Result { get; set; }
    }
}
