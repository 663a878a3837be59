/*
 * Exposes the project-side operations for C# code editors: opening, closing, saving, renaming,
 * read-only state, and fetching each editor's view. Every editor is created and stored by the
 * repository. All work runs through the dispatcher service. Callers get the editor's Id from Load
 * and pass it back on every later call; an unknown Id does nothing or returns a default value. The
 * endpoint subscribes to each editor's CodeDocumentChanged and forwards dirty-state changes and
 * find events through `_proxy` to the shell side.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Project.Client.Ipc.Services;
using WorkflowEventArgs = UiPath.Studio.Plugin.Workflow.Services.Interfaces.WorkflowEventArgs;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services
{
    internal class CodeFileProjectEndpoint : TwoWayProjectEndpointBase<ICodeFileShellEndpoint>, ICodeFileProjectEndpoint
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly ICodeEditorRepository _codeEditorRepository;
        private readonly ISyntaxService _syntaxService;
        private readonly IDesignBuildService _designBuildService;

        public CodeFileProjectEndpoint(
            IDispatcherService dispatcherService,
            ICodeEditorRepository codeEditorRepository,
            ISyntaxService syntaxService, IDesignBuildService designBuildService)
        {
            _dispatcherService = dispatcherService;
            _codeEditorRepository = codeEditorRepository;
            this._syntaxService = syntaxService;
            _designBuildService = designBuildService;
        }

        public async Task<string> Load(string filePath)
        {
            // The same language result is given to design build initialization and awaited later
            // inside the dispatcher call, so both use one language request.
            var languageTask = _syntaxService.GetLanguageBuilderAsync(UiPath.Project.ExpressionLanguage.CSharp);
            if (!_designBuildService.IsInitialized)
            {
                this._designBuildService.BeginInitialization(languageTask);
            }

            return await _dispatcherService.InvokeAsync(async () =>
            {
                // on reload we want to close the editor because there may have been external changes of the filePath
                var tempEditor = _codeEditorRepository.GetEditorByFilePath(filePath);
                if (tempEditor != null)
                {
                    // Closing first detaches the handler and removes the old editor. Without this
                    // the repository would hold two editors for one path, and GetEditorByFilePath
                    // would return whichever it found first.
                    await this.CloseEditor(tempEditor.Id);
                }

                // The repository's Load ignores the path and only creates and registers an editor
                // under a new Id; the file itself is read on the next lines.
                var editor = _codeEditorRepository.Load(filePath);

                var lang = await languageTask.Value;
                editor.Load(filePath, lang);
                // This subscription is undone in CloseEditor and in Unload.
                editor.CodeDocumentChanged += Editor_CodeDocumentChanged;

                return editor.Id;
            });
        }

        /// <summary>
        /// Forwards the editor's Id and IsModified flag to the shell endpoint.
        /// </summary>
        private async void Editor_CodeDocumentChanged(object sender, WorkflowEventArgs eventArgs)
        {
            await _proxy.OnCodeDocumentChanged(eventArgs);
        }

        public Task OnStartFindAndReplace(string currentSelection, bool isReplace) =>
            _proxy.OnStartFindAndReplace(currentSelection, isReplace);

        public Task OnNewFindCodeReferencesAvailable(CodedWorkflowFindAllReferencesEventArgs findResultsEventArgs) =>
            _proxy.OnNewFindCodeReferencesAvailable(findResultsEventArgs);

        /// <summary>
        /// Detaches the handler before the dispatcher call, then removes and unloads the editor
        /// with runSynchronously set. A null or unknown Id yields a completed task and changes
        /// nothing.
        /// </summary>
        public Task<Void> CloseEditor(string editorId)
        {
            var editor = _codeEditorRepository.GetEditor(editorId);
            if (editor != null)
            {
                editor.CodeDocumentChanged -= Editor_CodeDocumentChanged;
                _dispatcherService.Invoke(() =>
                {
                    _codeEditorRepository.Remove(editorId);
                    editor.Unload();
                }, runSynchronously: true);
            }
            return Task.FromResult(new Void());
        }

        public Task<Void> Save(string editorId, string newFilePath)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                _codeEditorRepository.GetEditor(editorId)?.Save(newFilePath);
                return Task.FromResult(new Void());
            });
        }

        /// <summary>
        /// Handles both file and folder renames. An editor matches if its path equals oldFilePath
        /// or lies beneath it; for example, renaming "C:\P\A" to "C:\P\B" turns "C:\P\A\X.cs" into
        /// "C:\P\B\X.cs".
        /// </summary>
        public Task<Void> UpdateFileName(string oldFilePath, string newFilePath)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                var editors = _codeEditorRepository.GetAllEditors().Where(d =>
                    oldFilePath.IsPathBaseOf(d.FilePath) || oldFilePath.IsPathEqual(d.FilePath));
                foreach (var editor in editors)
                {
                    // Setting FilePath writes through to the document's FileName.
                    editor.FilePath = editor.FilePath.Replace(oldFilePath, newFilePath);
                }

                return Task.FromResult(new Void());
            });
        }

        public Task<UiElementMarshalToken> GetDesignView(string editorId)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                // The wrapper caches the marshaled view, so repeated calls return the same token;
                // an unknown Id gives null.
                return Task.FromResult(_codeEditorRepository.GetEditor(editorId)?.GetCodeEditorView());
            });
        }

        public Task<bool> GetReadOnly(string editorId)
        {
            // An unknown Id reports false.
            return _dispatcherService.InvokeAsync(() => _codeEditorRepository.GetEditor(editorId)?.IsReadOnly ?? false);
        }

        public Task<Void> SetReadOnly(string editorId, bool isReadOnly)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                var editor = _codeEditorRepository.GetEditor(editorId);
                if (editor != null)
                {
                    editor.IsReadOnly = isReadOnly;
                }

                return Task.FromResult(new Void());
            });
        }

        public Task<Void> OnProjectClosing()
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                Unload();
                return Task.FromResult(new Void());
            });
        }

        /// <summary>
        /// Only detaches the change handlers; the editors stay in the repository and are not
        /// unloaded here.
        /// </summary>
        private void Unload()
        {
            foreach (var editor in _codeEditorRepository.GetAllEditors())
            {
                editor.CodeDocumentChanged -= Editor_CodeDocumentChanged;
            }
        }
    }
}
