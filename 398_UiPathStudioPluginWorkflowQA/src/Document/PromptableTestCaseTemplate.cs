/*
 * Describes a test case template for test projects as a sequence-type promptable workflow
 * template. It carries the wizard's choices: a data variation path, an Excel sheet and a mock
 * flag. TryHandlePrompter lets a NewTestCaseTemplatePrompt fill these in, and it returns false for
 * any other prompter.
 */
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.NewItemWizard;
using UiPath.Studio.Plugin.Workflow.Shared.Document;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    public class PromptableTestCaseTemplate : PromptableWorkflowTemplate
    {
        public PromptableTestCaseTemplate(string id, string factoryId, string iconKey, string templateName, string templateDescription,
            string newTemplateTitle = null, bool requiresProjectWriteAccess = false)
            : base(id, factoryId, WorkflowDocumentType.Sequence, iconKey, templateName, templateDescription, new[] { OutputType.TestProject }, default, newTemplateTitle)
        {
            // The document type and framework are not read for test cases: the test case factory picks the
            // file's content by the template id.
            RequiresProjectWriteAccess = requiresProjectWriteAccess;
        }

        /// <summary>
        /// When this is not null, TestCaseDocumentFactory imports the file using SelectedSheet and
        /// links the imported result to the new test case.
        /// </summary>
        public string DataVariationFilePath { get; set; }
        public string SelectedSheet { get; set; }
        public bool CreateMock { get; set; }

        /// <summary>
        /// Returns true only after a NewTestCaseTemplatePrompt has prompted with this template, so
        /// callers can try other handling on false.
        /// </summary>
        public override bool TryHandlePrompter(IPrompter prompt)
        {
            if (prompt is NewTestCaseTemplatePrompt testCasePrompt)
            {
                testCasePrompt.Prompt(this);
                return true;
            }

            return false;
        }
    }
}
