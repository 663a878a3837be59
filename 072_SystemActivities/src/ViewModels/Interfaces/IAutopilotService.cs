/*
 * Hands out an ITypeDefinitionBuilderWrapper for building type definitions.
 */
namespace System.Activities.ViewModels.Interfaces
{
    public interface IAutopilotService
    {
        ITypeDefinitionBuilderWrapper CreateTypeDefinitionBuilder();
    }
}
