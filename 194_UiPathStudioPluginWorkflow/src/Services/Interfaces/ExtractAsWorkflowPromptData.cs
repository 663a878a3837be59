using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// What the extract-as-workflow prompt needs: the name of the activity extracted (the new
    /// workflow's default name) and the new workflow's XAML. Sent from the designer's domain to
    /// the studio's, so it is serializable.
    /// </summary>
    [Serializable]
    public class ExtractAsWorkflowPromptData
    {
        public string ActivityDisplayName { get; set; }

        public string TemplateData { get; set; }
    }
}
