/*
 * Offers buttons for a selection of several project items and runs the chosen action on them. The
 * constructor wraps each execute and can-execute pair into an analytics-tagged task command once.
 * EnumerateActions then inspects the selection and returns button descriptions that bind those
 * shared commands, with the selection as the parameter. Test cases get run, debug and
 * convert-to-workflow; openable plain files get convert-to-test-case; mock files or mocking
 * folders get mock synchronization. Execution and conversion are delegated to the injected
 * services, and the class keeps no state beyond its dependencies and commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Analytics;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class MultiSelectUIService : IActionUiService<IEnumerable<IProjectItem>>
    {
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IDocumentService _documentService;
        private readonly IMultiExecutionManagerService _multiExecutionManagerService;
        private readonly ITestCasePublishingStatusService _testCasePublishingStatusService;
        private readonly ITestCaseConverterService _testCaseConverterService;
        private readonly IMockSyncService _mockSyncService;

        /// <summary>
        /// These commands are created once per service and reused by every description. The
        /// selection travels as CommandParameter, so a command holds no items itself.
        /// </summary>
        private readonly TaskCommand<IEnumerable<IProjectItem>> _runCommand;
        private readonly TaskCommand<IEnumerable<IProjectItem>> _debugCommand;
        private readonly TaskCommand<IEnumerable<IProjectItem>> _convertTestCaseToWorkflowCommand;
        private readonly TaskCommand<IEnumerable<IProjectItem>> _convertWorkflowToTestCaseCommand;
        private readonly TaskCommand<IEnumerable<IProjectItem>> _syncMocksCommand;

        private const string RunWorkflowImageUri = "StartWithoutDebuggingIcon";
        private const string DebugWorkflowImageUri = "StartIcon";
        private const string ConvertToWorkflowImageUri = "XamlFileIcon";

        public MultiSelectUIService(IResourceIconsService resourceIconsService,
                                    ICommandFactory commandFactory,
                                    IDocumentService documentService,
                                    IMultiExecutionManagerService multiExecutionManagerService,
                                    ITestCasePublishingStatusService testCasePublishingStatusService,
                                    ITestCaseConverterService testCaseConverterService,
                                    IMockSyncService mockSyncService)
        {
            _resourceIconsService = resourceIconsService;
            _documentService = documentService;
            _multiExecutionManagerService = multiExecutionManagerService;
            _testCasePublishingStatusService = testCasePublishingStatusService;
            _testCaseConverterService = testCaseConverterService;
            _mockSyncService = mockSyncService;

            // Each command gets its execute delegate, a can-execute predicate and an analytics
            // event name. The predicates are evaluated against whatever CommandParameter the
            // button supplies.
            _runCommand = commandFactory.CreateTaskCommand<IEnumerable<IProjectItem>>(ExecuteRun, CanRun).WithAnalytics("RunMultipleTestCases");
            _debugCommand = commandFactory.CreateTaskCommand<IEnumerable<IProjectItem>>(ExecuteDebug, CanDebug).WithAnalytics("DebugMultipleTestCases");
            _convertTestCaseToWorkflowCommand = commandFactory.CreateTaskCommand<IEnumerable<IProjectItem>>(ExecuteConvertTestCaseToWorkflow, CanConvertTestCaseToWorkflow).WithAnalytics("ConvertTestCaseToWorkflow");
            _convertWorkflowToTestCaseCommand = commandFactory.CreateTaskCommand<IEnumerable<IProjectItem>>(ExecuteConvertWorkflowToTestCase, CanConvertWorkflowToTestCase).WithAnalytics("ConvertWorkflowToTestcase");
            _syncMocksCommand = commandFactory.CreateTaskCommand<IEnumerable<IProjectItem>>(ExecuteSyncMocks, CanSyncMocks).WithAnalytics("SyncMocks");
        }

        /// <summary>
        /// Picks one group of actions by checking, in order, whether the whole selection is test
        /// cases, openable plain files or mock items. The first match wins, and a mixed selection
        /// that fits none yields nothing. The sequence is lazy, so these checks run only when the
        /// caller enumerates it, and items is enumerated once per check.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<IProjectItem> items)
        {
            // Without this, an empty selection would pass the "no non-test-case item" check below
            // and would be offered the test case actions.
            if (!items.Any())
            {
                yield break;
            }

            // This uses an exact type comparison, so subclasses of TestCaseFileProjectItem don't
            // count as test cases here. For example, two selected test cases yield run, debug, a
            // separator and convert-to-workflow; adding one workflow file makes this check fail.
            if (!items.Any(i => i.GetType() != typeof(TestCaseFileProjectItem)))
            {
                yield return CreateRunDescription(items);
                yield return CreateDebugDescription(items);
                yield return new SeparatorDescription();
                yield return CreateConvertTestCaseToWorkflowDescription(items);
                yield break;
            }

            // Every item must be a file that is neither a test case nor a mock, and at least one
            // open option must accept its location. One folder or one unhandled file in the
            // selection drops the convert action. GetOpenOptions is called again for each item.
            if (items.All(i =>
            {
                return i.ProjectItemType == ProjectItemType.File
                        && !(i is TestCaseFileProjectItem)
                        && !(i is MockFileProjectItem)
                        && _documentService.GetOpenOptions().Any(op => op.CanHandlePath(i.Location));
            }))
            {
                yield return CreateConvertWorkflowToTestCaseDescription(items);
            }
            else if (items.All(i => i.GetType() == typeof(MockFileProjectItem) || i.GetType() == typeof(MockingFolderProjectItem)))
            {
                // When mocking is not supported, the selection gets no actions at all, because the
                // branches above already failed to match.
                if (_mockSyncService.CanMock())
                {
                    yield return CreateSyncMocksDescription(items);
                }
            }
        }

        /// <summary>
        /// This is the same rule as CanDebug: the execution manager must be available and every
        /// item must be exactly a test case file.
        /// </summary>
        private bool CanRun(IEnumerable<IProjectItem> items)
        {
            return (_multiExecutionManagerService.IsAvailable)
                   && (items.All(i => i.GetType() == typeof(TestCaseFileProjectItem)));
        }

        private async Task ExecuteRun(IEnumerable<IProjectItem> items)
        {
            // OfType keeps only test case items, and ToList takes a snapshot, so the execution
            // service gets a fixed list.
            var itemList = items.OfType<TestCaseFileProjectItem>().ToList();
            await _multiExecutionManagerService.LoadAndExecuteTestCases(ExecutionCommand.Start, itemList);
        }

        private ActionControlDescription CreateRunDescription(IEnumerable<IProjectItem> items)
        {
            // IsEnabled is fixed to true, so whether the button can fire is decided by the
            // command's CanRun predicate.
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.RunTestCases_Label,
                Command = _runCommand,
                CommandParameter = items,
                IconBrush = _resourceIconsService.GetBrushFromKey(RunWorkflowImageUri),
                AutomationId = "QA_RunTestCases"
            };
        }

        private bool CanDebug(IEnumerable<IProjectItem> items)
        {
            return _multiExecutionManagerService.IsAvailable
                   && items.All(i => i.GetType() == typeof(TestCaseFileProjectItem));
        }

        private async Task ExecuteDebug(IEnumerable<IProjectItem> items)
        {
            // Selection handling is the same as in ExecuteRun, but the test cases are started with
            // ExecutionCommand.Debug.
            var itemList = items.OfType<TestCaseFileProjectItem>().ToList();
            await _multiExecutionManagerService.LoadAndExecuteTestCases(ExecutionCommand.Debug, itemList);
        }

        private ActionControlDescription CreateDebugDescription(IEnumerable<IProjectItem> items)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.DebugTestCases_Label,
                Command = _debugCommand,
                CommandParameter = items,
                IconBrush = _resourceIconsService.GetBrushFromKey(DebugWorkflowImageUri),
                AutomationId = "QA_DebugTestCases"
            };
        }

        private bool CanSetInWork(IEnumerable<IProjectItem> items)
        {
            return _testCasePublishingStatusService.CanChangeTestCaseStatus(items, EditingStatus.InWork);
        }

        /// <summary>
        /// Whether test cases can be converted is decided entirely by the converter service; no
        /// item types are checked here.
        /// </summary>
        private bool CanConvertTestCaseToWorkflow(IEnumerable<IProjectItem> items)
        {
            return _testCaseConverterService.CanConvertTestCasesToWorkflows(items);
        }

        private async Task ExecuteConvertTestCaseToWorkflow(IEnumerable<IProjectItem> items)
        {
            await _testCaseConverterService.ConvertTestCasesToWorkflows(items);
        }

        private ActionControlDescription CreateConvertTestCaseToWorkflowDescription(IEnumerable<IProjectItem> items)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.ConvertToWorkflows_Command,
                Command = _convertTestCaseToWorkflowCommand,
                CommandParameter = items,
                IconBrush = _resourceIconsService.GetBrushFromKey(ConvertToWorkflowImageUri),
                AutomationId = "QA_ConvertTestCaseToWorkflow"
            };
        }

        private bool CanConvertWorkflowToTestCase(IEnumerable<IProjectItem> items)
        {
            return _testCaseConverterService.CanConvertWorkflowsToTestCases(items);
        }

        private async Task ExecuteConvertWorkflowToTestCase(IEnumerable<IProjectItem> items)
        {
            await _testCaseConverterService.ConvertWorkflowsToTestCases(items);
        }

        private ActionControlDescription CreateConvertWorkflowToTestCaseDescription(IEnumerable<IProjectItem> items)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.ConvertToTestCases_Command,
                Command = _convertWorkflowToTestCaseCommand,
                CommandParameter = items,
                IconBrush = _resourceIconsService.GetBrushFromKey("TestCasePublishableIcon"),
                AutomationId = "QA_ConvertTestCases"
            };
        }

        /// <summary>
        /// Every item's location must be syncable. A single failing item disables the command for
        /// the whole selection.
        /// </summary>
        private bool CanSyncMocks(IEnumerable<IProjectItem> items)
        {
            return items.All(i => _mockSyncService.CanSyncMock(i.Location));
        }

        private async Task ExecuteSyncMocks(IEnumerable<IProjectItem> items)
        {
            // The predicate is evaluated again at execution time, so a selection that no longer
            // qualifies does nothing.
            if (!CanSyncMocks(items))
            {
                return;
            }

            // All paths are collected first, walking folders recursively, and only then synced one
            // by one with SyncMock in collection order. Those calls are synchronous and are not
            // awaited.
            var mocksToSync = new List<string>();
            foreach (var item in items)
            {
                GetAllMocksPaths(mocksToSync, item);
            }

            foreach (var mock in mocksToSync)
            {
                _mockSyncService.SyncMock(mock);
            }
        }

        private ActionControlDescription CreateSyncMocksDescription(IEnumerable<IProjectItem> items)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.SynchMocks_MenuLabel,
                Command = _syncMocksCommand,
                CommandParameter = items,
                IconBrush = _resourceIconsService.GetBrushFromKey("SynchronizeMockIcon")
            };
        }

        /// <summary>
        /// Collects mock file locations depth-first. The root is added if it is a mock file, direct
        /// mock file children are added, and only MockingFolderProjectItem children are descended
        /// into, so children of other folder types are not searched. For example, a mocking folder
        /// holding mock A and a mocking subfolder holding mock B adds both A and B.
        /// </summary>
        private void GetAllMocksPaths(List<string> mocks, IProjectItem root)
        {
            if (root is MockFileProjectItem)
            {
                mocks.Add(root.Location);
            }

            var children = root.GetChildren(false);
            foreach (var child in children)
            {
                if (child is MockFileProjectItem)
                {
                    mocks.Add(child.Location);
                }

                if (child is MockingFolderProjectItem)
                {
                    GetAllMocksPaths(mocks, child);
                }
            }
        }
    }
}
