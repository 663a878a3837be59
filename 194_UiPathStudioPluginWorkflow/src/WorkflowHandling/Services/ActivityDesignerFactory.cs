/*
 * Creates an activity of type T through the designer's own creation path and inserts it into the
 * container shown by a workflow view element. Create checks the target, its editing context and
 * its model item, then queues an async creation on the dispatcher service. It then waits on the
 * target's dispatcher at Background priority before returning. If creation finishes before that
 * wait ends, the activity is handed back to the caller. If it finishes later, it is inserted
 * through IInsertActivityService and OnActivityInserted fires. ContextOverride replaces the view's
 * context, and the two callbacks expose the wait and the late insert.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Diagnostics;
using System.Security.Authentication;
using System.Windows;
using System.Windows.Threading;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using Activity = System.Activities.Activity;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services
{
    /// <summary>
    ///     Used to create activities based on the designer's predefined templates for activities
    /// </summary>
    /// <typeparam name="T">
    ///     The type of activity
    /// </typeparam>
    internal sealed class ActivityDesignerFactory<T> : IActivityTemplateFactory<T> where T : Activity
    {
        /// <summary>
        /// ** INTERFACE IMPLEMENTATION **
        /// Creates an activity with its default properties
        /// </summary>
        /// <param name="target">The workflow view element the activity is inserted into</param>
        /// <param name="dataObject">Not used</param>
        /// <returns>The activity added</returns>
        public T Create(DependencyObject target, IDataObject dataObject)
        {
            return InsertUsingDesignerFactory(target);
        }

        /// <summary>
        /// When set, this context is used instead of the target view's Context.
        /// </summary>
        internal EditingContext ContextOverride { get; set; }
        internal Action OnDispatcherPushFrame { get; set; }
        internal Action OnActivityInserted { get; set; }

        private T InsertUsingDesignerFactory(DependencyObject target)
        {
            var view = target as WorkflowViewElement;
            if (view == null)
            {
                Trace.TraceWarning($"{nameof(ActivityDesignerFactory<Activity>)}, insert activity: target is not workflow view element");
                return default(T);
            }

            var context = ContextOverride ?? (target as WorkflowViewElement)?.Context;
            if (context == null)
            {
                Trace.TraceWarning($"{nameof(ActivityDesignerFactory<Activity>)}, insert activity: context is null");
                return default(T);
            }

            var parentItem = view.ModelItem;
            if (parentItem == null)
            {
                Trace.TraceWarning($"{nameof(ActivityDesignerFactory<Activity>)}, insert activity: null model item");
                return default(T);
            }

            // Either service can be null; without a dispatcher service nothing is created and
            // Create returns null.
            var designer = context.Services.GetService<IWorkflowDesigner>();
            var dispatcherService = context.Services.GetService<IDispatcherService>();

            object activity = null;
            // Shared with the queued closure: it tells the late completion whether the caller
            // already received the return value.
            bool hasReturned = false;

            if (dispatcherService != null)
            {
                _ = dispatcherService.BeginInvokeAsync(async () =>
                {
                    activity = await designer.CreateActivity(typeof(T).AssemblyQualifiedName, null);

                    // Inserts only after Create has returned, so an activity already handed back
                    // to the caller is not added a second time.
                    if (activity != null && hasReturned)
                    {
                        InsertActivity(activity, parentItem, context);
                        OnActivityInserted?.Invoke();
                    }
                });
            }

            // Invoking at Background priority lets higher-priority pending dispatcher work run
            // first, which gives the queued creation a chance to finish before Create returns.
            target.Dispatcher?.Invoke(() =>
            {
                OnDispatcherPushFrame?.Invoke();
            }, DispatcherPriority.Background);
            // Set after the wait, so any creation completing from here on inserts the activity
            // itself.
            hasReturned = true;

            // Null when the creation had not finished by now or produced something other than T.
            return activity as T;
        }

        private void InsertActivity(object activity, ModelItem modelItem, EditingContext context)
        {
            // The container is taken from the current value of the target's model item; a model
            // item without an Activity value stops the insert.
            var parent = modelItem.GetCurrentValue() as Activity;
            if (parent == null)
            {
                Trace.TraceWarning($"{nameof(ActivityDesignerFactory<Activity>)}, insert activity: null parent");
                return;
            }

            // The container is identified by the IdRef stored in its workflow view state.
            ActivityLocation location = new ActivityLocation
            {
                ContainerIdRef = WorkflowViewState.GetIdRef(parent)
            };

            var serviceManager = context.Services;
            var insertActivityService = serviceManager.GetService<IInsertActivityService>();
            var designerOwner = serviceManager.GetService<IDesignerOwner>();
            insertActivityService.InsertActivity(designerOwner, activity, null, location, 0);
        }
    }
}
