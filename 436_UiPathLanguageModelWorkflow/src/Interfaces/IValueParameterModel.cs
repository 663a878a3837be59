/*
 * A parameter model that carries a settable string value.
 */
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IValueParameterModel : ParameterModel
{
    string Value { get; set; }
}
