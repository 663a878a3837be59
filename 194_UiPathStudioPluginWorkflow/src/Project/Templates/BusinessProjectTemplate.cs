/*
 * Project template for business workbook projects that carries workbook options alongside the base
 * template data. New instances start from default options. Clone builds a fresh instance and
 * copies the base data, then copies the options field by field, so the clone and the source do not
 * share one options object. It accepts only its own prompter type.
 */
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Project.Templates
{
    internal class BusinessProjectTemplate: ProjectTemplate, ICopyFrom<BusinessProjectTemplate>
    {
        public BusinessWorkbookOptions Options { get; set; }

        public BusinessProjectTemplate()
        {
            Options = BusinessWorkbookOptionsHelper.GetDefaultOptions();
        }

        public override IProjectTemplate Clone()
        {
            var cloneTemplate = new BusinessProjectTemplate();
            cloneTemplate.CopyFrom(this);
            return cloneTemplate;
        }

        /// <summary>
        /// Any other prompter type gets false and no prompt is shown.
        /// </summary>
        public override bool TryHandlePrompter(IPrompter prompt)
        {
            if (prompt is BusinessProjectTemplatePrompt businessTemplatePrompt)
            {
                businessTemplatePrompt.Prompt(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hides the base CopyFrom and calls it first; when the source has null options, this
        /// instance keeps its current options instead of being set to null.
        /// </summary>
        public new void CopyFrom(BusinessProjectTemplate other)
        {
            base.CopyFrom(other);
            var otherOptions = other.Options;
            if (otherOptions != null)
            {
                Options = new BusinessWorkbookOptions
                {
                    AccessPassword = otherOptions.AccessPassword,
                    AutoSave = otherOptions.AutoSave,
                    CreateNewFile = otherOptions.CreateNewFile,
                    EditPassword = otherOptions.EditPassword,
                    FilePath = otherOptions.FilePath,
                    IsReadOnly = otherOptions.IsReadOnly,
                    NameForLater = otherOptions.NameForLater,
                    OpenExcelAtRuntime = otherOptions.OpenExcelAtRuntime,
                    IsWorkspace = otherOptions.IsWorkspace
                };
            }
        }
    }
}
