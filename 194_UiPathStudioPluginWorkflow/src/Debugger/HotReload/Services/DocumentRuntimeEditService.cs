using System.Linq;
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Utils;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;

/// <summary>
/// This class is used during hot reload to temporarily revert a document from readonly mode so that it can be edited,
/// as documents that are not in edit mode are readonly as per Studio UX rules.
/// Readonly status can either be set because the project is not in edit mode or because the document was not opened in edit mode (e.g. double click in the explorer will open as readonly).
/// To resolve the readonly rules, we are using a combination of IDocument.TrySetReadonly that will set the document as readonly, and some more advanced business rule checks via IsEditingAllowed
/// </summary>
internal sealed class DocumentRuntimeEditService : IDocumentRuntimeEditService
{
    private IDocument _document;
    private readonly IDocumentService _documentService;
    private readonly IProjectService _projectService;
    private readonly IApplicationStateService _applicationStateService;
    private readonly IExtendedFileSystem _extendedFileSystem;

    public DocumentRuntimeEditService(IDocumentService documentService, IProjectService projectService, IApplicationStateService applicationStateService,
        IExtendedFileSystem extendedFileSystem)
    {
        _documentService = documentService;
        _projectService = projectService;
        _applicationStateService = applicationStateService;
        _extendedFileSystem = extendedFileSystem;
    }

    /// <summary>
    /// Only workflow documents in a non-legacy project outside restricted mode may be made
    /// editable.
    /// </summary>
    private bool CanEdit => _document is IWorkflowDocument && _projectService.CurrentProject?.TargetFramework != TargetFramework.Legacy && !_applicationStateService.IsRestricted;

    /// <summary>
    /// Remembers the active document even when editing is refused, so Clear still sets it back to
    /// readonly.
    /// </summary>
    public void TrySetActiveDocumentAsEditable()
    {
        _document = _documentService.ActiveDocument;
        if (!CanEdit) return;

        //the results of the applied rules, similar to how the xaml designer would do through an event
        var isEditingAllowedResults = _extendedFileSystem.IsEditingAllowed(_extendedFileSystem.FileInfo.FromFileName(_document.FilePath));

        // Editable only when every rule allows it; an empty result set also counts as allowed.
        if (isEditingAllowedResults.All(r => r.IsEditingAllowed))
        {
            _document.TrySetReadOnly(false);
        }
    }

    /// <summary>
    /// Puts the remembered document back to readonly and forgets it; calling it again does nothing.
    /// </summary>
    public void Clear()
    {
        if (_document == null) return;
        _document.TrySetReadOnly(true);
        _document = null;
    }
}
