/*
 * Describes a service that holds a code analysis model, updates it from a document's path and
 * text, and classifies tokens for semantic highlighting. An asynchronous event announces model
 * updates tied to OmniSharp.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces
{
    public interface ICodeAnalysisService
    {
        event AsyncEventHandler<OmnisharpUpdatedEventArgs> OmnisharpModelUpdated;

        Task UpdateModelForDocumentAsync(string documentPath, string documentContent);

        CodeAnalysisModel Model { get; }

        /// <summary>
        /// Takes the whole editor document and queues a parse only when the model is dirty.
        /// </summary>
        void QueueParseIfModelIsDirty(IEditorDocument editorDocument);

        SemanticHighlightClassification ClassifyToken(string documentPath, IToken token);

        /// <summary>
        /// Classifies a span given by its start and end positions rather than by a lexer token.
        /// </summary>
        SemanticHighlightClassification ClassifyToken(string fileName, TextPosition startPosition, TextPosition endPosition);

        /// <summary>
        /// Reports whether Model has been initialized.
        /// </summary>
        bool IsModelInitialized { get; }
    }
}
