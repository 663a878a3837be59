/*
 * Builds scalar YAML value models for expressions, wrapped expressions and stringifiable values.
 * ObjectModelFactory excludes exactly these categories, so the two factories never accept the same
 * value.
 */
using System.Linq.Expressions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Factories;

/// <inheritdoc/>
internal class ValueModelFactory : CommonYamlModelCreation, IValueModelFactory
{
    /// <summary>
    /// [DI CTOR] Creates a new instance using a deserialized model.
    /// </summary>
    public ValueModelFactory(
        SerializationOptions options,
        ICodeConverterService codeConverter,
        Func<IActivitySerializer> activitySerializer,
        Func<IPropertySerializer> propertySerializer)
        : base(options, codeConverter, activitySerializer, propertySerializer)
    {
    }

    /// <inheritdoc/>
    public bool Accepts(object value)
    {
        var type = value?.GetType();
        return type != null &&
            (type.IsOrWrapsExpression() || type.IsStringifiable());
    }

    /// <inheritdoc/>
    public async Task<ParameterModel?> CreateYamlModelAsync(object value, Type declaredType, LMYamlSerializerContext context)
    {
        ParameterModel? yamlModel = null;
        var valueType = value.GetType();

        // Expressions are checked first, so a type that is both an expression and stringifiable
        // takes the expression route.
        if (valueType.IsOrWrapsExpression())
        {
            yamlModel = await ConvertExpressionToParamModel(value, declaredType, context);
        }
        else if (valueType.IsStringifiable())
        {
            // The value is converted with the declared type passed along. An empty or null result
            // is dropped only when SkipNull is set, so with SkipNull off empty values are still
            // written.
            var nonExpressionValue = ConvertStringifiableToValueModel(value, declaredType);
            if (!string.IsNullOrEmpty(nonExpressionValue.Value) || !_options.SkipNull)
                yamlModel = nonExpressionValue;
        }
        else
        {
            // This is reached only when the method is called for a value that Accepts would
            // reject.
            throw new InvalidOperationException($"Failed to instantiate a ValueModel from the given input: {value}");
        }
        return yamlModel;
    }
}
