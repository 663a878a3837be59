/*
 * Handles test case data variation files: importing one, with an optional sheet, into a directory,
 * and removing, reading and listing them for a project.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    public interface IDataVariationService
    {
        string ImportDataVariation(string dataVariationPath, string selectedSheet, string destinationDirectory);
        void RemoveDataVariation(IWorkflowProjectModel project, string dataVariationPath);
#pragma warning disable 618
        Dictionary<string, object> ExtractFirstVariationFromJson(string jsonPath);
#pragma warning restore 618
        Task<DataTable> GetDataVariation(IProject project, TestCaseFileProjectItem testCaseFileProjectItem);
        IEnumerable<string> GetAllKnownDataVariationFiles(IWorkflowProjectModel project);
    }
}
