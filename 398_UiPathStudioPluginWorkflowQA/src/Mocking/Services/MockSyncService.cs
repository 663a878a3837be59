/*
 * Keeps mock files in step with the workflows they mock by passing sync requests to the activity
 * mocking sync service. Requests fan out: a set of workflows goes through Sync(workflowPath) one
 * at a time, which looks up that workflow's mocks in the settings and calls Sync(workflow, mock)
 * for each, and that overload does the sync and reloads an open editor. Every Sync overload first
 * checks CanMock and traces any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class MockSyncService : IMockSyncService
    {
        private readonly IProjectService _projectService;
        private readonly IMockingSettingsService _mockingSettingsService;
        private readonly IActivityMockingSyncService _activityMockingSyncService;
        private readonly IDocumentService _documentService;

        public MockSyncService(IProjectService projectService, IMockingSettingsService mockingSettingsService, IActivityMockingSyncService activityMockingSyncService, IDocumentService documentService)
        {
            _projectService = projectService;
            _mockingSettingsService = mockingSettingsService;
            _activityMockingSyncService = activityMockingSyncService;
            _documentService = documentService;
        }

        public bool CanMock() => _activityMockingSyncService.CanMock();

        private string ProjectDirectory => _projectService.CurrentProject?.Directory;

        /// <summary>
        /// Operator precedence makes this (CanMock() &amp;&amp; IsMock(path)) ||
        /// IsMockFolder(path), so a mock folder path returns true even when mocking is unavailable.
        /// </summary>
        public bool CanSyncMock(string path) => CanMock() && _mockingSettingsService.IsMock(path) || _mockingSettingsService.IsMockFolder(path);

        public void Sync(string workflowPath)
        {
            try
            {
                if (!_activityMockingSyncService.CanMock())
                    return;

                // The workflow path is made absolute against the current project directory before
                // it is used for the settings lookups.
                workflowPath = workflowPath.MakeAbsolute(ProjectDirectory);
                if (_mockingSettingsService.HasMocks(workflowPath))
                {
                    var mockPaths = _mockingSettingsService.GetMocksForWorkflow(workflowPath);
                    if (mockPaths == null)
                        return;

                    foreach (var m in mockPaths)
                    {
                        // Mock paths from settings are made absolute in the same way before each
                        // pair is synced.
                        Sync(workflowPath, m.MakeAbsolute(ProjectDirectory));
                    }
                }
            }
            catch(Exception ex)
            {
                ex.Trace();
            }
        }

        public void Sync(IReadOnlyCollection<string> workflowPaths)
        {
            try
            {
                if (!_activityMockingSyncService.CanMock())
                    return;

                foreach (var workflow in workflowPaths)
                {
                    Sync(workflow);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public void Sync(string workflowPath, string mockPath)
        {
            try
            {
                if (!_activityMockingSyncService.CanMock())
                    return;
                // The open document for the mock is found by comparing its path with the absolute
                // form of the mock path.
                var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(mockPath.MakeAbsolute(ProjectDirectory)));
                // A mock with unsaved edits is skipped, so the sync does not write the file
                // underneath those edits.
                if (document != null && document.IsDirty)
                    return;

                _activityMockingSyncService.SyncMockWithWorkflow(workflowPath, mockPath);
                // An open, unmodified mock document is reloaded in its editor so it shows the file
                // that the sync just wrote.
                if (document != null)
                {
                    var editor = _documentService.GetEditor(document);
                    editor?.Reload();
                }
            }
            catch(Exception ex)
            {
                ex.Trace();
            }
        }

        public void SyncMock(string mock)
        {
            // The mock's source workflow comes from settings; an unregistered mock returns without
            // syncing.
            var mockInfo = _mockingSettingsService.GetMockInfoForMock(mock);
            if (mockInfo == null)
                return;
            Sync(mockInfo.SourceWorkflowPath, mockInfo.MockFilePath);
        }
    }
}
