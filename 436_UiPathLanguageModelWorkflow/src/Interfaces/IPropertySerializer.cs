/*
 * Asynchronously writes a target object's parameters as ParameterModel entries into the caller's
 * string-keyed bag, using the serializer context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IPropertySerializer
{
    Task SerializeParamsAsync(object target, IDictionary<string, ParameterModel> bag, LMYamlSerializerContext context);
}
