/*
 * Watches a project's directory tree for .cs file events and mirrors them into the OmniSharp
 * workspace. Created files are added as documents and loaded from disk, changed files have their
 * buffers reloaded from disk, deleted files are removed, and renamed files are removed under the
 * old path and re-added under the new one. Events for paths that CodeFilePathFilterUtil judges
 * temporary are ignored by every handler. ConfigureWatcher must run for a project before its
 * events flow; StopWatcher disposes the watcher stored for that project in the dictionary both
 * methods share.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.Logging;
using OmniSharp;
using OmniSharp.Models.UpdateBuffer;
using UiPath.Studio.CodedWorkflows.Analyzer.Utils;

namespace UiPath.Studio.CodedWorkflows.Analyzer
{
    /// <summary>
    /// MEF Shared export, so one instance and one watcher dictionary serve all importers in the
    /// container.
    /// </summary>
    [Export, Shared]
    public class ProjectFileSystemWatcher
    {
        private readonly OmniSharpWorkspace _workspace;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<ProjectFileSystemWatcher> _logger;
        /// <summary>
        /// Keyed by the Guid inside ProjectId; calling ConfigureWatcher again for the same project
        /// overwrites the stored entry.
        /// </summary>
        private Dictionary<Guid, FileSystemWatcherBase> _fileSystemWatchers = new Dictionary<Guid, FileSystemWatcherBase>();

        /// <summary>
        /// The MEF path uses the real file system, while the second constructor lets an IFileSystem
        /// implementation be supplied directly.
        /// </summary>
        [ImportingConstructor]
        public ProjectFileSystemWatcher(OmniSharpWorkspace workspace, ILoggerFactory loggerFactory)
            : this(workspace: workspace, fileSystem: new FileSystem(), loggerFactory: loggerFactory)
        {
        }

        public ProjectFileSystemWatcher(OmniSharpWorkspace workspace, IFileSystem fileSystem, ILoggerFactory loggerFactory)
        {
            _workspace = workspace;
            _fileSystem = fileSystem;
            _logger = loggerFactory.CreateLogger<ProjectFileSystemWatcher>();
        }

        public async Task ConfigureWatcher(string targetPath, ProjectId projectId)
        {
            // The filter keeps events to names ending in .cs, and subdirectories are included
            // further down.
            var fileSystemWatcher = _fileSystem.FileSystemWatcher.FromPath(targetPath);
            fileSystemWatcher.Filter = "*.cs";

            // Subscribed to both Created and Changed, so it branches on ChangeType to decide
            // between adding a document and reloading an existing buffer.
            async void OnChanged(object s, FileSystemEventArgs e)
            {
                if (CodeFilePathFilterUtil.IsTemporaryCodeFile(e.Name))
                {
                    return;
                }
                
                // Raising is switched off while the workspace is updated, so events from that
                // window are not delivered; the finally block turns it back on even when the
                // update throws.
                fileSystemWatcher.EnableRaisingEvents = false;

                try
                {
                    if (e.ChangeType == WatcherChangeTypes.Created)
                    {
                        // The document must exist in the project before its buffer can be filled
                        // from disk.
                        _workspace.AddDocument(projectId, e.FullPath, SourceCodeKind.Regular);
                        await _workspace.BufferManager.UpdateBufferAsync(new UpdateBufferRequest { FileName = e.FullPath, FromDisk = true }, true);
                    }

                    if (e.ChangeType == WatcherChangeTypes.Changed)
                    {
                        await _workspace.BufferManager.UpdateBufferAsync(new UpdateBufferRequest { FileName = e.FullPath, FromDisk = true }, false);
                    }

                    if (e.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        // Looks the document up by full path and removes only the first match.
                        if (_workspace.GetDocuments(e.FullPath).FirstOrDefault() is { } document)
                        {
                            _workspace.RemoveDocument(document.Id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and nothing propagates to the watcher.
                    _logger.LogError(ex.Message);
                }
                finally
                {
                    fileSystemWatcher.EnableRaisingEvents = true;
                }
            }

            // Removal needs no buffer reload, so this handler stays synchronous.
            void OnDeleted(object s, FileSystemEventArgs e)
            {
                if (CodeFilePathFilterUtil.IsTemporaryCodeFile(e.Name))
                {
                    return;
                }
                
                if (_workspace.GetDocuments(e.FullPath).FirstOrDefault() is { } document)
                {
                    _workspace.RemoveDocument(document.Id);
                }
            }

            // Acts only when the old path maps to a workspace document, otherwise the rename is
            // ignored; the new file is then added and read from disk just like a created file.
            async void OnRenamed(object s, RenamedEventArgs e)
            {
                if (CodeFilePathFilterUtil.IsTemporaryCodeFile(e.Name))
                {
                    return;
                }
                
                if (_workspace.GetDocuments(e.OldFullPath).FirstOrDefault() is { } document)
                {
                    _workspace.RemoveDocument(document.Id);
                    _workspace.AddDocument(projectId, e.FullPath, SourceCodeKind.Regular);
                    await _workspace.BufferManager.UpdateBufferAsync(new UpdateBufferRequest { FileName = e.FullPath, FromDisk = true }, true);
                }
            }

            // Handlers are attached and IncludeSubdirectories is set before raising is enabled, so
            // no event arrives unhandled.
            fileSystemWatcher.Created += OnChanged;
            fileSystemWatcher.Changed += OnChanged;
            fileSystemWatcher.Deleted += OnDeleted;
            fileSystemWatcher.Renamed += OnRenamed;
            fileSystemWatcher.IncludeSubdirectories = true;
            fileSystemWatcher.EnableRaisingEvents = true;
            _fileSystemWatchers[projectId.Id] = fileSystemWatcher;
        }

        /// <summary>
        /// An unknown project id is a no-op; disposing stops the watcher's events before its entry
        /// is dropped.
        /// </summary>
        public async Task StopWatcher(ProjectId projectId)
        {
            if (_fileSystemWatchers.TryGetValue(projectId.Id, out var fileSystemWatcher))
            {
                fileSystemWatcher.Dispose();
                _fileSystemWatchers.Remove(projectId.Id);
            }
        }
    }
}
