/*
 * Builds context-menu entries for data manager items: renaming saved values, resource actions,
 * variable mapping, opening workspace files, and a "New resource" menu. A resource item that has
 * an action factory gets one entry per non-"New" action, plus a delete entry if none was offered.
 * Other resource items get actions gathered from every InjectedActionsService provider. Each of
 * those is wrapped in an async command that starts the action's task and waits for it to finish.
 * Dialog entries build a view model and show it modally through the window factory. Dependencies
 * are set once in the constructor and then captured by the command lambdas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.DataManager.ViewModels;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu;
using UiPath.Studio.Plugin.Workflow.ActivityBinding;
using UiPath.Studio.Plugin.Workflow.ActivityBinding.Views;
using System.Activities.Presentation.Model;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.Interfaces;
using RibbonContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;

namespace UiPath.Studio.Plugin.Workflow.DataManager
{
    public class DataManagerMenuProvider : IDataManagerMenuProvider
    {
        #region Fields

        /// <summary>
        /// Key under which the file-location opener is handed to injected actions in their context
        /// dictionary.
        /// </summary>
        private const string OpenFileLocationFuncKey = "OpenFileLocationFunc";

        private readonly IWindowFactory _windowFactory;
        private readonly IExpressionService _expressionService;
        private readonly ICommandFactory _commandFactory;
        private readonly IActivityBindingService _activityBindingService;
        private readonly ISimpleMessageBoxService _messageBoxService;
        private readonly IResourceIconsService _iconService;
        private readonly IWorkspaceService _workspaceService;
        private readonly IBusinessResourceActionService _businessResourceActionService;
        /// <summary>
        /// Bound to the expander service's ExpandString, so injected actions receive a plain
        /// delegate instead of the service.
        /// </summary>
        private readonly Func<string, string> _expanderFunc;
        private readonly Action<string> _openFileLocationFunc;

        #endregion

        public DataManagerMenuProvider(IWindowFactory windowFactory, IExpressionService expressionService,
            ICommandFactory commandFactory, IActivityBindingService activityBindingService,
            ISimpleMessageBoxService messageBoxService, IResourceIconsService iconService,
            IDesignTimeExpressionExpanderService expressionExpanderService,
            IWorkspaceService workspaceService,
            IAppLauncherService appLauncherService,
            IBusinessResourceActionService businessResourceActionService)
        {
            _windowFactory = windowFactory;
            _expressionService = expressionService;
            _commandFactory = commandFactory;
            _activityBindingService = activityBindingService;
            _messageBoxService = messageBoxService;
            _iconService = iconService;
            _expanderFunc = expressionExpanderService.ExpandString;
            _workspaceService = workspaceService;
            _businessResourceActionService = businessResourceActionService;
            // The launcher is captured in a lambda instead of a field, and every call passes true
            // as the second argument.
            _openFileLocationFunc = (path) => appLauncherService.LaunchProcess(path, true);
        }

        /// <summary>
        /// An iterator, so the null check and command creation run only when the result is
        /// enumerated. A null item yields nothing. The rename targets the property reached through
        /// SourceModelItem.Parent.Source.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> GetSaveForLaterMenuItems(DataManagerSavedValueItemModel item)
        {
            if (item == null)
            {
                yield break;
            }
            yield return new ContextMenuItemViewModel
            {
                Command = _commandFactory.CreateCommand(() => OnRenameSavedValueCommand(item.SourceModelItem.Parent.Source)),
                Header = strings.RenameBinding,
                Icon = _iconService.GetDrawingImageFromKey("SaveForLaterIcon")
            };
        }

        /// <summary>
        /// Returns an empty list when the item or its model item is null. An item with a resource
        /// action factory is handled only by the factory-based overload, so injected actions are
        /// skipped for it.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> GetMenuItems(DataManagerResourcesItemModel item)
        {
            var menuItems = new List<IContextMenuItemViewModel>();
            if (item?.SourceModelItem == null)
            {
                return menuItems;
            }

            if (item.ResourceActionFactory != null)
            {
                return GetActivityResourceMenuItems(item.ResourceActionFactory, item.SourceModelItem, item.WorkflowId);
            }

            // A null provider list leaves the menu empty. Otherwise the actions from every
            // returned provider are concatenated.
            var injectedActionsServices = _expressionService.GetProviders<InjectedActionsService>();
            if (injectedActionsServices != null)
            {
                // Each provider gets a new dictionary holding the current data-source value, the
                // model item itself, the string expander and the file-location opener.
                var injectedActions = injectedActionsServices.SelectMany(service=>service.GetActions(new Dictionary<string,object>(){
                    { AutoCompleteService.ContextKeys.DataSource, item.SourceModelItem.GetCurrentValue() },
                    { "DataSourceModelItem", item.SourceModelItem},
                    { "StringExpanderFunction", _expanderFunc },
                    { OpenFileLocationFuncKey, _openFileLocationFunc }
                }));
                menuItems.AddRange(injectedActions.Select((injectedAction)=> new ContextMenuItemViewModel
                {
                    Command = _commandFactory.CreateTaskCommand(async () =>
                           {
                               // The continuation is attached before Start so the completion
                               // source always sees the outcome. A fault is passed on as the
                               // AggregateException's InnerException, so the awaiting command gets
                               // the underlying error.
                               var tsk = new TaskCompletionSource<bool>();
                               injectedAction.Execute.ContinueWith(t =>
                               {
                                   if (t.IsFaulted)
                                   {
                                       tsk.SetException(t.Exception.InnerException);
                                   }
                                   else
                                   {
                                       tsk.SetResult(true);
                                   }
                               });
                               // Task.Start requires a task that has not been started yet, so
                               // Execute must be handed over unstarted.
                               injectedAction.Execute.Start();
                               // The command completes only after the action's continuation has
                               // set the result or the exception.
                               await tsk.Task;
                           }),
                    Header = injectedAction.Label,
                    Icon = _iconService.GetDrawingImageFromKey(injectedAction.IconBrushUri)
                }));
            }
            return menuItems;
        }

        /// <summary>
        /// Returns null for a null item. The holding parent is resolved when the entry is built,
        /// not when it is clicked.
        /// </summary>
        public IContextMenuItemViewModel GetVariableMenuItem(DataManagerVariableItemModel item)
        {
            if (item == null)
            {
                return null;
            }
            var parent = item.SourceModelItem.GetHoldingParent();
            return new ContextMenuItemViewModel
            {
                Command = _commandFactory.CreateCommand(() => OpenVariablesMapping(parent)),
                Header = strings.DataManager_OpenVariablesLabel,
                Icon = _iconService.GetDrawingImageFromKey("AssignIcon")
            };
        }

        /// <summary>
        /// Returns without a dialog when the activity is null or has no inner sequence. Otherwise
        /// it shows the business variables dialog for that sequence.
        /// </summary>
        private void OpenVariablesMapping(ModelItem underlyingActivity)
        {
            var innerActivity = underlyingActivity?.GetInnerSequence();
            if (innerActivity == null)
            {
                return;
            }

            var viewModel = new BusinessVariablesViewModel(innerActivity);
            _windowFactory.ShowDialog<BusinessVariablesView>(viewModel);
        }

        /// <summary>
        /// Yields nothing for a null workflow id. Task.Run moves the file opening off the calling
        /// thread.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> GetWorkspaceMenuItems(string workflowId)
        {
            if (workflowId == null)
            {
                yield break;
            }
            yield return new ContextMenuItemViewModel
            {
                Header = strings.ConfigureWorkspace_OpenExcel,
                Command = _commandFactory.CreateTaskCommand(() => Task.Run(() => _workspaceService.OpenWorkspaceFile(workflowId)))
            };
        }

        /// <summary>
        /// Passes the node's factory, model item and workflow id to the shared overload. The item
        /// must not be null.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> GetActivityResourceMenuItems(DataManagerActivityResourceNodeViewModel item)
        {
            return GetActivityResourceMenuItems(item.ResourceActionFactory, item.SourceModelItem, item.WorkflowId);
        }

        /// <summary>
        /// Adds one entry per factory that lists a "New" action. Each entry uses the factory's
        /// "New" display name, with the flag false, and its icon as a small image. Its command
        /// passes a null model item because no existing resource is involved. If no factory offers
        /// "New", the menu is empty.
        /// </summary>
        public RibbonContextMenu BuildResourceNewActionsContextMenu(string workflowId, IEnumerable<ProjectResourceActionFactory> factories)
        {
            var contextMenu = new RibbonContextMenu();

            foreach (var factory in factories)
            {
                if (factory.Actions.Contains("New"))
                {
                    var menuItem = new MenuItem
                    {
                        Header = factory.GetActionDisplayName("New", false),
                        Icon = DrawingBrushHelper.FromUiPathUri(factory.IconBrushUri).ToSmallImage(),
                        Command = new Command(() => _businessResourceActionService.ExecuteProjectResourceAction("New", factory, workflowId, null))
                    };
                    contextMenu.Items.Add(menuItem);
                }
            }

            return contextMenu;
        }
        
        /// <summary>
        /// The binding context comes from the root of the model tree that owns the target property.
        /// The rename dialog is then shown modally in SaveForLaterView.
        /// </summary>
        private void OnRenameSavedValueCommand(ModelProperty targetProperty)
        {
            var viewModel = new RenameBindingViewModel(_expressionService, 
                _activityBindingService.GetBindingContextFor(targetProperty.Parent.Root), 
                _commandFactory, _activityBindingService, 
                targetProperty, _messageBoxService);
            _windowFactory.ShowDialog<SaveForLaterView>(viewModel);
        }

        /// <summary>
        /// Adds one entry per factory action except "New", in the factory's order, and each runs
        /// against the given model item. If no action is named "Delete", a delete entry is
        /// appended. Expression-resource factories delete through DeleteExpressionResource and all
        /// other factories through DeleteActivityResource. For example, actions New, Edit, Delete
        /// give Edit and Delete entries; actions New, Edit give Edit plus the appended delete.
        /// </summary>
        private IEnumerable<IContextMenuItemViewModel> GetActivityResourceMenuItems(ProjectResourceActionFactory factory, ModelItem activityModelItem, string workflowId)
        {
            var menuItems = new List<IContextMenuItemViewModel>();
            var deleteAvailable = false;
            foreach (var action in factory.Actions.Where(a => a != "New"))
            {
                if (action == "Delete")
                {
                    deleteAvailable = true;
                }
                var menuItem = new ContextMenuItemViewModel
                {
                    Header = factory.GetActionDisplayName(action, true),
                    Command = _commandFactory.CreateCommand(() => _businessResourceActionService.ExecuteProjectResourceAction(action, factory, workflowId, activityModelItem))
                };
                menuItems.Add(menuItem);
            }

            if (!deleteAvailable)
            {
                ICommand deleteCommand;
                if (factory is ProjectExpressionResourceActionFactory)
                {
                    deleteCommand = _commandFactory.CreateCommand(()=>_businessResourceActionService.DeleteExpressionResource(workflowId, activityModelItem));
                }
                else
                {
                    deleteCommand = _commandFactory.CreateCommand(()=>_businessResourceActionService.DeleteActivityResource(workflowId, activityModelItem));
                }
                // The appended delete uses the shared localized label, not the factory's display
                // name.
                var menuItem = new ContextMenuItemViewModel
                {
                    Header = strings.ProjectResource_ActionDisplayName_Delete,
                    Command = deleteCommand
                };
                menuItems.Add(menuItem);
            }

            return menuItems;
        }

    }
}
