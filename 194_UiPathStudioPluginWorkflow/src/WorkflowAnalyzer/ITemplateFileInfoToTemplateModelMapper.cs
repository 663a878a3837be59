/*
 * Maps template file metadata into a HashSet of TemplateModel, so duplicates collapse under
 * TemplateModel equality.
 */
using UiPath.Analyzer.Shared;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;

public interface ITemplateFileInfoToTemplateModelMapper
{
    HashSet<TemplateModel> MapTemplateModels(IEnumerable<UiPath.Project.ProjectData.Metadata.TemplateFileInfo> templatesFileInfo);
}
