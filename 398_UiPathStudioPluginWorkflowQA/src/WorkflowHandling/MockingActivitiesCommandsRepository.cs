/*
 * Supplies the designer's single Surround with Mock command, offered only when mocking is
 * available and the open file is a mock. The command's can-execute check repeats the mocking check
 * and requires an extractable selected model item. Its action lifts the designer's read-only flag,
 * asks the mocking service to wrap the selection, and restores the flag whether or not that
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Shared;
using UiPath.Studio.Analytics;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling
{
    class MockingActivitiesCommandsRepository : IDesignerActivitiesCommandsRepository
    {
        /// <summary>
        /// Resource key passed to the icon service to get the command's brush.
        /// </summary>
        private const string SurroundWithMockBrushKey = "SurroundWithMockIcon";
        
        private readonly ICommandFactory _commandFactory;
        private readonly IResourceIconsService _resourceService;
        private readonly IActivityMockingService _activityMockingService;
        private readonly IActivityMockingSyncService _activityMockingSyncService;
        

        public MockingActivitiesCommandsRepository(ICommandFactory commandFactory, IResourceIconsService resourceService, IActivityMockingService activityMockingService, IActivityMockingSyncService activityMockingSyncService)
        {
            _commandFactory = commandFactory;
            _resourceService = resourceService;
            _activityMockingService = activityMockingService;
            _activityMockingSyncService = activityMockingSyncService;
        }

        public IReadOnlyCollection<ButtonDescription> EnumerateCommands(IWorkflowDesigner workflowDesigner)
        {
            // Both checks must pass. If mocking is unavailable, or the sync service does not
            // report the designer's file as a mock, the designer gets an empty command list.
            if (!_activityMockingService.CanMock() || !_activityMockingSyncService.IsMock(workflowDesigner.FilePath))
                return (IReadOnlyCollection<ButtonDescription>) Enumerable.Empty<ButtonDescription>();
            
            return new List<ButtonDescription>
            {
                CreateSurroundWithMockCommand(workflowDesigner),
            };
        }

        private ButtonDescription CreateSurroundWithMockCommand(IWorkflowDesigner workflowDesigner)
        {
            return new ButtonDescription
            {
                Command = _commandFactory.CreateCommand(() => SurroundWithMock(workflowDesigner), () => CanSurroundWithMock(workflowDesigner))
                                         .WithAnalytics("SurroundWithMockActivity"),

                Label = LocalizationResources.strings.WorkflowDesigner_SurroundWithMock,
                IconBrush = _resourceService.GetBrushFromKey(SurroundWithMockBrushKey)
            };
        }

        internal void SurroundWithMock(IWorkflowDesigner workflowDesigner)
        {
            var currentItem = workflowDesigner.GetSelectedModelItem();
            // The selection and the original read-only state are captured before anything changes,
            // so the finally block can restore exactly the old state.
            var wasReadOnly = workflowDesigner.IsReadOnly;
            
            try
            {
                // Read-only is cleared so the mocking service can edit a designer that was opened
                // read-only.
                workflowDesigner.IsReadOnly = false;
                _activityMockingService.SurroundWithMock(currentItem);
            }
            catch (Exception ex) 
            {
                    // Failures are traced and swallowed, so a failed wrap raises no exception to
                    // the command's caller.
                    ex.Trace();
            }
            finally 
            {
                workflowDesigner.IsReadOnly = wasReadOnly;
            }
        }

        private bool CanSurroundWithMock(IWorkflowDesigner workflowDesigner)
        {
            // Checked again here because can-execute is evaluated separately from
            // EnumerateCommands, after the command list has been built.
            if (!_activityMockingService.CanMock())
                return false;
            
            var selectedItem = workflowDesigner.GetSelectedModelItem();
            
            return selectedItem.CanBeExtracted();
        }
    }
}
