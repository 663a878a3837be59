namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    /// <summary>
    /// A test case template that only code uses (a test case made for a chosen workflow): not offered in the
    /// new item lists.
    /// </summary>
    public sealed class HiddenPromptableTestCaseTemplate : PromptableTestCaseTemplate
    {
        public HiddenPromptableTestCaseTemplate(string id, string factoryId, string iconKey, string templateName, string templateDescription,
            string newTemplateTitle = null, bool requiresProjectWriteAccess = false)
            : base(id, factoryId, iconKey, templateName, templateDescription, newTemplateTitle, requiresProjectWriteAccess)
        {
        }

        public override bool IsUserSelectable => false;
    }
}
