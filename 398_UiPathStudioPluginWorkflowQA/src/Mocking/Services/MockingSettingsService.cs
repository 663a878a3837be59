/*
 * Extends the mock settings reader with operations that change the workflow-to-mock mapping held
 * in the inherited settings and save it to the mock settings file. Each change turns the incoming
 * paths into project-relative form, updates the MockInfo entries in memory, and then writes the
 * whole settings object as JSON. Writes run one at a time behind a single-slot semaphore, and the
 * file is opened for editing before each write and its access ended after.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks.Models;
using System.IO.Abstractions;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class MockingSettingsService : MockingSettingsReader, IMockingSettingsService
    {
        private readonly IExtendedFileSystem _fileSystem;
        /// <summary>
        /// An initial count of 1 lets only one WriteSettings run at a time; other callers wait
        /// asynchronously.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public MockingSettingsService(IExtendedFileSystem fileSystem)
            : base(fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task OnMockCreated(string originalFilePath, string mockFilePath)
        {
            if (string.IsNullOrEmpty(originalFilePath) || string.IsNullOrEmpty(mockFilePath))
            {
                return;
            }
            // Both paths are stored relative to the project, the form that the management
            // service's GetAbsolutePath later combines back with the project directory.
            originalFilePath = GetRelativePath(originalFilePath);
            mockFilePath = GetRelativePath(mockFilePath);
            // MockInfo takes the mock path first and the source workflow path second.
            var newMock = new MockInfo(mockFilePath, originalFilePath);
            _settings.MockedWorkflows.Add(newMock);
            await WriteSettings();
        }

        public async Task OnMockRemoved(string filePath)
        {
            var mockInfo = GetMockInfoForMock(filePath);
            if (mockInfo != null)
            {
                _settings?.MockedWorkflows?.Remove(mockInfo);
                try
                {
                    // Write failures are traced here, so the caller sees the removal succeed even
                    // when the file was not updated.
                    await WriteSettings();
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
            }
        }

        public async Task OnMockedFileRenamed(string oldFilePath, string newFilePath)
        {
            var oldMockInfos = GetMockInfoForWorkflow(oldFilePath);
            // Returns without writing when the lookup yields null or the workflow has no mocks.
            if (oldMockInfos?.Any() != true)
            {
                return;
            }

            foreach (var mockInfo in oldMockInfos)
            {
                // Every mock of the renamed workflow is repointed to the new relative path, and
                // the settings are written once afterwards.
                mockInfo.SourceWorkflowPath = GetRelativePath(newFilePath);
            }
            await WriteSettings();
        }

        public async Task OnMockRenamed(string oldMockPath, string newMockPath)
        {
            var mockInfo = GetMockInfoForMock(oldMockPath);
            // An unknown mock path is ignored and nothing is written.
            if (mockInfo != null)
            {
                mockInfo.MockFilePath = GetRelativePath(newMockPath);
                await WriteSettings();
            }
        }

        private async Task WriteSettings()
        {
            await _semaphore.WaitAsync();
            try
            {
                // If the settings file cannot be opened for editing, a RecoverableException is
                // thrown, and the finally block still releases the semaphore.
                if (!await _fileSystem.BeginEditAsync(MockSettingsFilePath))
                {
                    throw new RecoverableException(strings.EditMockConfigFailed_ErrorMessage);
                }
                // The whole settings object is written each time, not just the entry that changed.
                var contents = JsonProjectParser.SerializeObject(_settings);
                _fileSystem.File.WriteAllText(MockSettingsFilePath, contents);
                await _fileSystem.EndAccessAsync(new EndAccessArgs(_fileSystem.FileInfo.FromFileName(MockSettingsFilePath)));
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
