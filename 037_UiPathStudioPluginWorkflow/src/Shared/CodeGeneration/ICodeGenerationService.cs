/*
 * Contract for code generation with two overloads: one works against a given Actipro editor
 * document, the other takes only the options.
 */
using ActiproSoftware.Text;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

public interface ICodeGenerationService
{
    Task GenerateCode(IEditorDocument editorDocument, CodeGenerationOptions options, CancellationToken cancellationToken = default);
    /// <summary>
    /// The cancellation token defaults, so callers may omit it.
    /// </summary>
    Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default);
}
