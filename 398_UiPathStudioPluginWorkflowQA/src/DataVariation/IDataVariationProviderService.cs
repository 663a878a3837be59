using System.Threading.Tasks;
using UiPath.Studio.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Analytics;
using UiPath.Studio.Plugin.Workflow.Shared.Analytics;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.DataVariation
{
    /// <summary>
    /// Defines a service that is able to add and remove data variations for testing.
    /// </summary>
    internal interface IDataVariationProviderService
    {
        /// <summary>
        /// Gets the source of a new data variation. Typically presents a UI to the user to survey these values.
        /// </summary>
        /// <returns>
        /// The chosen data file's path and, for a workbook, the chosen sheet.
        /// </returns>
        (string inputFile, string inputSheet) GetNewDataVariationSource();

        /// <summary>
        /// Determines whether a data variation can be added to the provided project item.
        /// </summary>
        /// <param name="projectItem">The project item for which to check if data variation can be added.</param>
        /// <returns>True if data variation can be added to the project item.</returns>
        bool CanAddDataVariation(IProjectItem projectItem);

        /// <summary>
        /// Adds a data variation to the provided project item.
        /// </summary>
        /// <param name="projectItem">The project item to which the data variation should be added.</param>
        /// <returns>A task.</returns>
        Task AddDataVariation(IProjectItem projectItem);

        /// <summary>
        /// Attaches an existing data variation file, given by path, to the project item at the
        /// given path.
        /// </summary>
        Task AddDataVariationToDocument(string dataVariationFilePath, string projectItemPath);

        /// <summary>
        /// Determines whether a data variation can be removed from the selected project item.
        /// </summary>
        /// <param name="projectItem">The project item.</param>
        /// <returns>True if data variation can be removed from the project item.</returns>
        bool CanRemoveDataVariation(IProjectItem projectItem);

        /// <summary>
        /// Removes the active data variation of the selected project item.
        /// </summary>
        /// <param name="projectItem">The project item.</param>
        /// <returns>A task.</returns>
        Task RemoveDataVariation(IProjectItem projectItem);
    }
}
