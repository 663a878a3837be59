/*
 * Mutable holder for the type a type inferrer resolves.
 */
namespace UiPath.LanguageModel.Workflow.Models;

internal class TypeInferrerResult
{
    public Type Result { get; set; }
}
