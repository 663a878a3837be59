/*
 * Reacts to project file-system events so that mock files follow the workflows they belong to.
 * When a workflow with mocks is deleted, the user is asked before those mocks are removed; when a
 * mock file itself is deleted, its removal goes ahead without a question. When mocked workflows
 * are renamed, the user is asked once for the whole batch and that answer is passed to each
 * rename. Errors from renaming are shown in a message box and do not propagate. Copy and create
 * events are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class MockingFileSystemEventsHandler : IFileSystemEventsService<IProjectItem>
    {
        private readonly IMockingManagementService _mockingManagementService;
        private readonly IMessageBoxService _messageBoxService;

        public MockingFileSystemEventsHandler(IMockingManagementService mockingManagementService, IMessageBoxService messageBoxService)
        {
            _mockingManagementService = mockingManagementService;
            _messageBoxService = messageBoxService;
        }

        public Task OnFileSystemCopied(IDictionary<string, string> copiedItems)
        {
            return Task.CompletedTask;
        }

        public void OnFileSystemCreated(IProjectItem item, string path)
        {
            //nothing to do
        }

        public async Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        {
            // HasMocks is checked before the prompt, so the question only appears when there is
            // something to remove; the mock check below runs whatever the answer.
            if (_mockingManagementService.HasMocks(path) && CanRemoveAssociatedMocks())
            {
                await _mockingManagementService.RemoveMocksForWorkflow(path);
            }

            if (_mockingManagementService.IsMock(path))
            {
                await _mockingManagementService.RemoveMock(path);
            }
        }

        public async Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
        {
            // The query is lazy, so HasMocks runs again for each item when the loop enumerates it.
            var mockedItems = renamedItems.Where(i => _mockingManagementService.HasMocks(i.Value.Location));
            if (mockedItems.Any())
            {
                var canRename = CanRenameAssociatedMocks();
                // A failure stops the remaining renames, and only that exception's message is
                // shown.
                try
                {
                    foreach (var item in mockedItems)
                    {
                        await _mockingManagementService.RenameMockedFileAsync(item.Value.Location, item.Key, canRename);
                    }
                }
                catch (System.Exception ex)
                {
                    _messageBoxService.ShowError(ex.Message, null, ex);
                }
            }
        }

        private bool CanRenameAssociatedMocks()
        {
            return GetUserAgreement(strings.RenameMocksQuestion);
        }

        private bool CanRemoveAssociatedMocks()
        {
            return GetUserAgreement(strings.RemoveMocksQuestion);
        }

        private bool GetUserAgreement(string message)
        {
            // A null or negative answer counts as refusal.
            return _messageBoxService.ShowQuestion(message) == true;
        }
    }
}
