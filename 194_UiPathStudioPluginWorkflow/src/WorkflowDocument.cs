using System;
using System.IO;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Plugin.Workflow.Validation;
using IWorkflowDocument = UiPath.Studio.Plugin.Workflow.Services.Interfaces.IWorkflowDocument;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The plug-in's document of one workflow file. It carries the id of the designer that shows it
    /// while that designer is loaded (<see cref="WorkflowId"/>, null otherwise) and is validated as a
    /// project file.
    /// </summary>
    public class WorkflowDocument : IWorkflowDocument, IPersistableItem
    {
        private readonly IProjectFileValidatorService _projectFileValidatorService;
        private bool _isReadOnly;
        private bool _isPermanentlyReadOnly;

        public WorkflowDocument(string filePath, IProjectFileValidatorService projectFileValidatorService)
        {
            FilePath = filePath;
            _projectFileValidatorService = projectFileValidatorService;
        }

        public event EventHandler StateChanged;

        /// <summary>Raised once the document's designer has loaded the workflow.</summary>
        public event EventHandler Loaded;

        /// <summary>Raised before the document's designer lets the workflow go.</summary>
        public event EventHandler Unloading;

        public string DocumentId { get; } = Guid.NewGuid().ToString();

        public string FilePath { get; set; }

        public string DisplayName => Path.GetFileName(FilePath);

        public string WorkflowId { get; private set; }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    StateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>A workflow document is kept read-only only once it is made permanently read-only.</summary>
        public bool CanChangeReadOnlyState => !_isPermanentlyReadOnly;

        public void MakePermanentlyReadOnly()
        {
            IsReadOnly = true;
            _isPermanentlyReadOnly = true;
        }

        public bool IsDirty => false;

        public bool TrySetReadOnly(bool isReadOnly)
        {
            if (!CanChangeReadOnlyState)
            {
                return false;
            }

            IsReadOnly = isReadOnly;
            return true;
        }

        public IValidator GetValidator() => new WorkflowDocumentValidator(this, _projectFileValidatorService);

        /// <summary>The designer with the given id has loaded the workflow.</summary>
        public void Load(string workflowId)
        {
            WorkflowId = workflowId;
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The designer lets the workflow go; the document keeps no designer id after it.</summary>
        public void Unload()
        {
            Unloading?.Invoke(this, EventArgs.Empty);
            WorkflowId = null;
        }
    }
}
