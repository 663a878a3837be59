using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;

/// <summary>
/// IPC contract between the host and the code editor process. Load returns the editor id, and every
/// method taking an editorId expects an id from Load. UpdateFileName is addressed by file paths
/// instead, so a rename can be applied without knowing the editor id. Operations with no result
/// return Task&lt;Void&gt;, so every call still yields a value. For an unknown id, GetReadOnly
/// reports false.
/// </summary>
public interface ICodeFileProjectEndpoint : IIpcHandshake
{
    /// <summary>
    /// Load a file into a code editor.
    /// </summary>
    /// <param name="filePath">The file path we need to load.</param>
    /// <returns>The editor id from the code editor register.</returns>
    Task<string> Load(string filePath);

    /// <summary>
    /// Close an editor based on its id.
    /// </summary>
    /// <param name="editorId">The id of the editor to close.</param>
    /// <returns>Void task as response.</returns>
    Task<Void> CloseEditor(string editorId);

    /// <summary>
    /// Save a code file.
    /// </summary>
    /// <param name="editorId">The id of the editor.</param>
    /// <param name="newFilePath">The new file path.</param>
    /// <returns>Void task as response.</returns>
    Task<Void> Save(string editorId, string newFilePath);

    /// <summary>
    /// Update the FilePath in the code editor when the file is renamed.
    /// </summary>
    /// <param name="oldFilePath">The file path before the rename operation.</param>
    /// <param name="newFilePath">The file path after the rename operation.</param>
    /// <returns>Void task as response.</returns>
    Task<Void> UpdateFileName(string oldFilePath, string newFilePath);

    /// <summary>
    /// Get the design view.
    /// </summary>
    /// <param name="editorId">The id of the editor to get the design view from.</param>
    /// <returns>The ui element marshal token.</returns>
    Task<UiElementMarshalToken> GetDesignView(string editorId);

    /// <summary>
    /// Returns the readonly state (true if the editor is read-only, false otherwise)
    /// </summary>
    /// <param name="editorId">The id of the editor whose state is requested</param>
    /// <returns>True if the editor is read-only. False if it's writable or if an editor with the id doesn't exist</returns>
    Task<bool> GetReadOnly(string editorId);

    /// <summary>
    /// Sets the readonly state (true if the editor should be set to read-only mode, false otherwise)
    /// </summary>
    /// <param name="editorId">The id of the editor whose state is requested</param>
    /// <param name="isReadOnly">True if the editor should be made read-only, false if it should be made writable</param>
    /// <returns>Void task as response.</returns>
    Task<Void> SetReadOnly(string editorId, bool isReadOnly);

    /// <summary>
    /// Tells the code page to do cleanup if needed when the project is about to be closed
    /// </summary>
    Task<Void> OnProjectClosing();

    /// <summary>
    /// Asks the shell to open find (or replace) in files, seeded with the editor's current selection.
    /// </summary>
    Task OnStartFindAndReplace(string currentSelection, bool isReplace);

    /// <summary>
    /// Hands the shell the references (or implementations) that a code editor command found.
    /// </summary>
    Task OnNewFindCodeReferencesAvailable(CodedWorkflowFindAllReferencesEventArgs findResultsEventArgs);
}
