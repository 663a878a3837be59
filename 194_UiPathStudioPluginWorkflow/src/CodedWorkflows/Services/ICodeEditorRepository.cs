/*
 * Registry of code editor wrappers, looked up by editor id or file path, loaded from a file path,
 * and removed by id.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;

internal interface ICodeEditorRepository
{
    ICodeEditorWrapper GetEditor(string editorId);

    ICodeEditorWrapper GetEditorByFilePath(string filePath);

    IEnumerable<ICodeEditorWrapper> GetAllEditors();

    ICodeEditorWrapper Load(string filePath);

    void Remove(string editorId);
}
