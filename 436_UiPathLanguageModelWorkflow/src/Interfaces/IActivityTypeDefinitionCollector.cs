/*
 * A model visitor that adds a parameterless Save operation.
 */
namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IActivityTypeDefinitionCollector : IActivityModelVisitor
{
    void Save();
}
