/*
 * Internal contract that asynchronously applies a ParameterModel to a reflected property of a
 * target object within a deserializer context.
 */
using System.Reflection;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IPropertyConfigurator
{
    Task ConfigurePropertyAsync(object target, ParameterModel sourceModel, PropertyInfo targetProp, WorkflowDeserializerContext context);
}
