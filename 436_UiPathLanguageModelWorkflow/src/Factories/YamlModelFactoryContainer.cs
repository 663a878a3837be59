/*
 * Dispatches each value to the first registered factory whose Accepts returns true, in the order
 * passed to the constructor.
 */
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Factories;

/// <inheritdoc/>
internal class YamlModelFactoryContainer : IYamlModelFactoryContainer
{
    private readonly IEnumerable<IYamlModelFactory> _factories;

    /// <summary>
    /// [DI CTOR] Creates a new instance using a deserialized model.
    /// </summary>
    public YamlModelFactoryContainer(params IYamlModelFactory[] factories)
    {
        _factories = factories;
    }

    /// <inheritdoc/>
    public bool Accepts(object value)
    {
        return _factories.Any(fact => fact.Accepts(value));
    }

    /// <inheritdoc/>
    public async Task<ParameterModel?> CreateYamlModelAsync(object value, Type declaredType, LMYamlSerializerContext context)
    {
        // First throws InvalidOperationException when no factory accepts the value, so callers
        // should check Accepts first. When several factories accept a value, the earliest one
        // wins.
        return await _factories.First(fact => fact.Accepts(value))
            .CreateYamlModelAsync(value, declaredType, context);
    }
}
