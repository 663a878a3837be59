/*
 * Converts template file descriptors into a set of TemplateModel, choosing the template type from
 * the descriptor's runtime subclass.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Analyzer.Shared;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;

public sealed class TemplateFileInfoToTemplateModelMapper : ITemplateFileInfoToTemplateModelMapper
{
    public HashSet<TemplateModel> MapTemplateModels(IEnumerable<TemplateFileInfo> templatesFileInfo)
    {
        if (templatesFileInfo == null)
        {
            // A null input gives null, not an empty set.
            return null;
        }
        
        // Models that compare equal collapse into one element of the set.
        return templatesFileInfo.Select(t => Map(t)).ToHashSet();
    }

    private TemplateModel Map(TemplateFileInfo fileInfo)
    {
        var result = new TemplateModel
        {
            Path = fileInfo.FileName
        };

        // Anything that is neither a test-case nor an execution descriptor becomes DesignLibrary.
        if (fileInfo is TestCaseTemplateFileInfo testCaseFileInfo)
        {
            result.Type = TemplateType.TestCase;
            // Only the data variation path is normalized to the primary directory separator; Path
            // is copied as given.
            result.DataVariation = testCaseFileInfo.DataVariationFilePath.EnforcePrimaryDirectorySeparator();
        }
        else if (fileInfo is ExecutionTemplateFileInfo)
        {
            result.Type = TemplateType.Execution;
        }
        else
        {
            result.Type = TemplateType.DesignLibrary;
        }

        return result;
    }
}
