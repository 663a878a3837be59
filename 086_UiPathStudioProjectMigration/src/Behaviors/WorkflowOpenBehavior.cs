/*
 * Watches designer validation and hands its messages to the migration service for cleanup, but
 * only when that service says cleanup may be needed. Execute stores the designer owner and
 * subscribes to ValidationCompleted. Each completion reads the designer's validation errors
 * through dynamic reflection and passes their messages, with an empty imports list, to
 * CleanupWorkflowsWithConfirmation. Dispose removes the subscription.
 */
using ReflectionMagic;

using System;
using System.Activities.Presentation.Validation;
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.ProjectMigration.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Shared;
using UiPath.Workflow.Operations.Handling;
namespace UiPath.Studio.ProjectMigration.Behaviors
{
    /// <summary>
    /// Plugin behaviour.
    /// </summary>
    public sealed class WorkflowOpenBehavior : IDesignerInitializationBehavior, IDisposable
    {
        private IDesignerEventsSubscriber _eventsSubscriber;
        private IDesignerOwner _designerOwner;
        private readonly ITextExpressionClassMethods _textExpression;
        private readonly IProjectMigrationServiceProjectEndpoint _projectMigrationService;

        public WorkflowOpenBehavior(ITextExpressionClassMethods textExpression, IProjectMigrationServiceProjectEndpoint projectMigrationService)
        {
            _textExpression = textExpression;
            _projectMigrationService = projectMigrationService;
        }

        /// <inheritdoc/>
        public void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            if (_projectMigrationService.MayRequireCleanup)
            {
                _designerOwner = designerOwner;
                _eventsSubscriber = designerOwner.GetService<IDesignerEventsSubscriber>();
                // Removing before adding leaves a single subscription even if Execute runs more
                // than once on the same subscriber.
                _eventsSubscriber.ValidationCompleted -= ValidationService_ValidationCompleted;
                _eventsSubscriber.ValidationCompleted += ValidationService_ValidationCompleted;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Stays null when MayRequireCleanup was false during Execute, so nothing was
            // subscribed.
            if (_eventsSubscriber != null)
            {
                _eventsSubscriber.ValidationCompleted -= ValidationService_ValidationCompleted;
            }
        }

        /// <summary>
        /// The confirmation result is awaited but not used; the handler only starts the cleanup
        /// prompt.
        /// </summary>
        private async void ValidationService_ValidationCompleted(object sender, EventArgs e)
        {
            // Passing false collects messages from every validation state, not only errors.
            var errors = GetValidationErrors(false);
            
            var hasConfirmedCleanup = await _projectMigrationService.CleanupWorkflowsWithConfirmation(errors, Array.Empty<string>());
        }

        private IReadOnlyCollection<string> GetValidationErrors(bool errorsOnly)
        {
            try
            {
                var validationService = _designerOwner.GetService<ValidationService>();
                if (validationService != null)
                {
                    // ValidationErrors is read through ReflectionMagic dynamic access, so a member
                    // that is missing fails at run time and is caught below.
                    dynamic errors = validationService.AsDynamic().ValidationErrors.Values;
                    List<object> nvErrors = new List<object>();
                                        
                    // AddRange is called dynamically so that values whose element type isn't known
                    // at compile time can be copied into a plain object list.
                    nvErrors.AsDynamic().AddRange(errors);

                    return nvErrors.SelectMany(e => GetErrorsFor(e)).ToList();
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            // Reached when no ValidationService is found or reflection throws, so callers get an
            // empty collection instead of null.
            return Array.Empty<string>();

            List<string> GetErrorsFor(object error)
            {
                // When errorsOnly is true, entries in any state other than Error add no messages.
                if (!errorsOnly || error.AsDynamic().ValidationState == ValidationState.Error)
                {
                    return error.AsDynamic().ErrorMessages;
                }

                return new List<string>();
            }
        }
    }
}
