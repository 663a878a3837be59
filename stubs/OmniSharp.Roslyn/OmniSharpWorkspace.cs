// Stand-in for the language server's workspace (OmniSharp.Roslyn, not served here): a Roslyn
// workspace whose projects and documents the host and its plug-ins add by file path.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Text;
using OmniSharp.Roslyn;
using OmniSharp.Roslyn.Utilities;

namespace OmniSharp
{
    [Export, Shared]
    public class OmniSharpWorkspace : Workspace
    {
        /// <summary>
        /// Files that belong to no project go to this project.
        /// </summary>
        public const string MiscellaneousFilesProjectName = "OmniSharpMiscellaneousFiles.csproj";

        private readonly ConcurrentDictionary<ProjectId, Predicate<string>> _documentInclusionRules = new();
        private readonly object _miscellaneousLock = new();
        private ProjectId _miscellaneousProjectId;

        [ImportingConstructor]
        public OmniSharpWorkspace() : base(MefHostServices.DefaultHost, "Custom")
        {
            BufferManager = new BufferManager(this);
        }

        public BufferManager BufferManager { get; }

        public void AddProject(ProjectInfo projectInfo) => OnProjectAdded(projectInfo);

        /// <summary>
        /// Paths that the rule refuses are not added to the project.
        /// </summary>
        public void AddDocumentInclusionRuleForProject(ProjectId projectId, Predicate<string> documentPathFilter) =>
            _documentInclusionRules[projectId] = documentPathFilter;

        /// <summary>
        /// Adds the file with its text as it is on disk (empty when it is not there yet); null when
        /// the project's inclusion rule refuses the path.
        /// </summary>
        public DocumentId AddDocument(ProjectId projectId, string filePath, SourceCodeKind sourceCodeKind = SourceCodeKind.Regular)
        {
            if (_documentInclusionRules.TryGetValue(projectId, out var rule) && !rule(filePath))
            {
                return null;
            }

            var text = File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
            var documentId = DocumentId.CreateNewId(projectId, filePath);
            OnDocumentAdded(DocumentInfo.Create(documentId, Path.GetFileName(filePath), null, sourceCodeKind,
                TextLoader.From(TextAndVersion.Create(SourceText.From(text), VersionStamp.Create(), filePath)), filePath));
            return documentId;
        }

        internal DocumentId AddDocument(ProjectId projectId, string filePath, SourceText text)
        {
            var documentId = DocumentId.CreateNewId(projectId, filePath);
            OnDocumentAdded(DocumentInfo.Create(documentId, Path.GetFileName(filePath), null, SourceCodeKind.Regular,
                TextLoader.From(TextAndVersion.Create(text, VersionStamp.Create(), filePath)), filePath));
            return documentId;
        }

        public void RemoveDocument(DocumentId documentId) => OnDocumentRemoved(documentId);

        public IEnumerable<Document> GetDocuments(string filePath) =>
            CurrentSolution.GetDocumentIdsWithFilePath(filePath).Select(CurrentSolution.GetDocument).Where(d => d != null);

        public Document GetDocument(string filePath) => GetDocuments(filePath).FirstOrDefault();

        /// <summary>
        /// A reference to a file the project already references is not added twice.
        /// </summary>
        public void AddMetadataReference(ProjectId projectId, MetadataReference metadataReference)
        {
            var project = CurrentSolution.GetProject(projectId);
            if (project != null && !project.MetadataReferences.Contains(metadataReference, MetadataReferenceEqualityComparer.Instance))
            {
                OnMetadataReferenceAdded(projectId, metadataReference);
            }
        }

        public void RemoveMetadataReference(ProjectId projectId, MetadataReference metadataReference) =>
            OnMetadataReferenceRemoved(projectId, metadataReference);

        /// <summary>
        /// Adds a file that no project holds to the miscellaneous files project, creating that
        /// project first; null when some project already holds the file.
        /// </summary>
        public DocumentId TryAddMiscellaneousDocument(string filePath, string language)
        {
            if (GetDocuments(filePath).Any())
            {
                return null;
            }

            lock (_miscellaneousLock)
            {
                if (_miscellaneousProjectId == null)
                {
                    _miscellaneousProjectId = ProjectId.CreateNewId(MiscellaneousFilesProjectName);
                    OnProjectAdded(ProjectInfo.Create(_miscellaneousProjectId, VersionStamp.Create(), MiscellaneousFilesProjectName,
                        "OmniSharpMiscellaneousFiles", language));
                }
            }

            return AddDocument(_miscellaneousProjectId, filePath);
        }

        internal void SetDocumentText(DocumentId documentId, SourceText text) =>
            OnDocumentTextChanged(documentId, text, PreservationMode.PreserveIdentity);
    }
}
