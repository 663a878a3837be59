using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services
{
    /// <summary>
    /// The wrapper repository for design editors.
    /// </summary>
    internal class CodeEditorRepository : ICodeEditorRepository
    {
        private readonly Func<ICodeEditorWrapper> _editorFactory;
        /// <summary>
        /// Keyed by wrapper Id, not by path, so one path can appear under several keys until the
        /// endpoint closes the old editor.
        /// </summary>
        private readonly ConcurrentDictionary<string, ICodeEditorWrapper> _codeEditors = new ConcurrentDictionary<string, ICodeEditorWrapper>();

        public CodeEditorRepository(Func<ICodeEditorWrapper> editorFactory)
        {
            _editorFactory = editorFactory;
        }

        public ICodeEditorWrapper GetEditor(string editorId)
        {
            if (string.IsNullOrEmpty(editorId)) return null;

            _codeEditors.TryGetValue(editorId, out var editor);
            return editor;
        }

        public ICodeEditorWrapper GetEditorByFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return null;

            // Returns the first match in dictionary order; if several editors share a path, which
            // one is returned is not defined.
            return _codeEditors.Values.FirstOrDefault(editor => editor.FilePath.IsPathEqual(filePath));
        }

        public IEnumerable<ICodeEditorWrapper> GetAllEditors()
        {
            // Iterating the concurrent dictionary yields a live view without a lock; items added
            // or removed meanwhile may or may not appear.
            foreach (var editor in _codeEditors)
            {
                yield return editor.Value;
            }
        }

        /// <summary>
        /// Create a new instance of <see cref="SyntaxEditor"/> and <see cref="CodeEditor"/> and wrap them in <see cref="ICodeEditorWrapper" />.
        /// </summary>
        /// <param name="filePath">The path of the loaded document.</param>
        /// <returns>An instance of <see cref="ICodeEditorWrapper" /> containing an instance for <see cref="SyntaxEditor"/> and <see cref="CodeEditor"/>.</returns>
        public ICodeEditorWrapper Load(string filePath)
        {
            // The path argument is not used here; the caller loads the file into the returned
            // wrapper.
            var editor = _editorFactory();
            // Ids are fresh GUIDs, so TryAdd does not collide in practice.
            _codeEditors.TryAdd(editor.Id, editor);

            return editor;
        }

        public void Remove(string editorId)
        {
            if (string.IsNullOrEmpty(editorId)) return;

            _codeEditors.TryRemove(editorId, out _);
        }
    }
}
