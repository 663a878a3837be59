/*
 * Accepts reports whether this factory handles a value; CreateYamlModelAsync builds a
 * ParameterModel from that value and its property type.
 */
using System;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IYamlModelFactory
{
    bool Accepts(object value);

    Task<ParameterModel> CreateYamlModelAsync(object value, Type propertyType, LMYamlSerializerContext context);
}
