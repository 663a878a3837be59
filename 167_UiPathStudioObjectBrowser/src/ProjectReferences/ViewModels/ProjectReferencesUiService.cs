/*
 * Gathers the context-menu actions for a tree item from three UI services (activity, object
 * reference, workflow) and exposes the activity service so the tree can create activity nodes with
 * it. EnumerateActions merges the three sequences with Union, so actions equal under
 * ActionControlDescription's equality appear once, in first-seen order.
 */
namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Contracts.Desktop;
    using Interfaces;
    using Models.Interfaces;

    /// <summary>
    /// The project references UI-Service.
    /// </summary>
    public class ProjectReferencesUiService : IProjectReferencesUiService
    {
        private readonly IObjectReferenceUiService _objectReferenceUiService;
        private readonly IWorkflowUiService _workflowUiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectReferencesUiService"/> class.
        /// </summary>
        /// <param name="activityUiService">The Activity-UI-Service</param>
        /// <param name="objectReferenceUiService">The ObjectReference-UI-Service.</param>
        /// <param name="workflowUiService"><see cref="IWorkflowUiService"/></param>
        public ProjectReferencesUiService(
            IActivityWithReferenceUiService activityUiService,
            IObjectReferenceUiService objectReferenceUiService,
            IWorkflowUiService workflowUiService)
        {
            ActivityUiService = activityUiService;
            _objectReferenceUiService = objectReferenceUiService;
            _workflowUiService = workflowUiService;
        }

        /// <inheritdoc />
        public IActivityWithReferenceUiService ActivityUiService { get; }

        /// <inheritdoc />
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectReferenceModel item)
        {
            // The merge is deferred: nothing is queried until the caller enumerates, and each
            // enumeration queries all three services again.
            foreach (var action in ActivityUiService.EnumerateActions(item)
                .Union(_objectReferenceUiService.EnumerateActions(item))
                .Union(_workflowUiService.EnumerateActions(item)))
            {
                yield return action;
            }
        }
    }
}
