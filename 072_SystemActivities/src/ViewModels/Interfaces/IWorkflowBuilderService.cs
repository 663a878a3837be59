/*
 * Edits and navigates a workflow by string id references: inserts activities under a parent,
 * removes by id, maps between ids and view models, and lists children.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IWorkflowBuilderService
{
    /// <summary>
    /// The index defaults to 0 when omitted.
    /// </summary>
    Task<IEnumerable<string>> InsertIntoWorkflowAsync(IEnumerable<Activity> activities, string parentIdRef, int index = default);
    Task RemoveFromWorkflowAsync(string idRef);
    Task<IDesignerPropertiesViewModel> GetViewModelForIdRefAsync(string idRef);
    Task<string> GetIdRefForViewModelAsync(IDesignerPropertiesViewModel viewModel);
    Task<string> GetIdRefViaPropertyNavigationAsync(string parentIdRef, params string[] propertyPaths);
    Task<IEnumerable<string>> GetAllChildrenIdRefAsync(string parentIdRef, Func<IDesignerPropertiesViewModel, bool> viewModelFilteringCondition = null);
}
