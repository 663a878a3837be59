/*
 * Converts a parsed parameter model into a workflow Argument and assigns it to an activity
 * property through reflection. ConfigurePropertyAsync first checks with IsConversionValid that the
 * model kind suits the target argument type, then branches on the model. Expressions and string
 * literals become arguments, lists go to the base class's enumerable handling, and object models
 * become a data-mapping activity when the platform feature is on. Every failure goes through
 * context.ThrowOrAddError, which throws or records the error depending on AbortOnParameterError,
 * and leaves the property unchanged.
 */
using System.Activities;
using System.Reflection;
using System.Runtime.CompilerServices;
using UiPath.Platform;
using UiPath.Platform.Activities.DataMapping;
using UiPath.Platform.DataMapping;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Configurators;

internal class ArgumentConfigurator : CommonPropertyConfiguration, IArgumentConfigurator
{
    public ArgumentConfigurator(
        DeserializationOptions deserializationOptions,
        ITypeNameResolver typeNameResolver,
        IExpressionConfigurator expressionConfigurator,
        ICodeConverterService codeConverter,
        CachedMemberRetriever memberRetriever,
        Func<ICoreActivityConfigurator> coreActivityConfigurator)
        : base(typeNameResolver, expressionConfigurator, codeConverter, deserializationOptions, coreActivityConfigurator, memberRetriever)
    {
    }

    /// <inheritdoc />
    public async Task ConfigurePropertyAsync(object target, ParameterModel sourceModel, PropertyInfo targetProp,
        WorkflowDeserializerContext context)
    {
        var targetArgType = targetProp.PropertyType;
        // A mismatched pairing is reported and the property is left untouched, so later branches
        // can assume a supported argument type.
        if (!IsConversionValid(targetArgType, sourceModel))
        {
            context.ThrowOrAddError(
                $"Invalid expression conversion from {sourceModel.GetType().Name} to {targetArgType.GetClosedGenericTypeName(false)}"
                , _deserializationOptions.AbortOnParameterError);
            return;
        }

        object? parsedArg = null;
        switch (sourceModel)
        {
            case ExpressionModel expressionModel when targetArgType.IsSupportedArgumentType():
                parsedArg = await CreateObjectFromExpressionAsync(expressionModel, targetArgType, context);
                break;
            // If the async conversion yields null, ConvertStringToType is tried; a result that is
            // not an Argument becomes null through the cast and ends at the failure report below.
            case StringLiteralModel stringModel:
                //try converting to an actual type because the string does not need resolving
                parsedArg = await ConvertStringToArgAsync(stringModel.Value, targetArgType, context) ??
                            stringModel.Value.ConvertStringToType(targetArgType) as Argument;
                break;
            case ParameterListModel paramListModel:
                // The list path sets the property itself, so this returns early and skips the
                // SetValue at the end.
                await SetEnumerablePropertyFromParamListAsync(target, targetProp, paramListModel.Values, context);
                return;
            // Without the DataMappingWorkflow feature, no case matches an object model, parsedArg
            // stays null and the failure below is reported.
            case ObjectModel { Properties: var paramBag } when PlatformInformation.HasFeature("DataMappingWorkflow"):
                parsedArg = await CreateDataMappingFromObjectModelAsync(paramBag, context);
                break;
        }

        // With ClearInvalidExpressions, an argument whose Expression is null is dropped silently,
        // leaving whatever value the property already had.
        if (_deserializationOptions.ClearInvalidExpressions && parsedArg is Argument { Expression: null })
        {
            return;
        }

        if (parsedArg == null)
        {
            context.ThrowOrAddError(
                $"Failed to create an argument from {sourceModel} when configuring property {targetProp.Name} on" +
                $" {target.GetDisplayName()}.", _deserializationOptions.AbortOnParameterError);
            return;
        }

        targetProp.SetValue(target, parsedArg);
    }

    /// <summary>
    /// NoInlining keeps this method, and the data-mapping types it uses, in its own JIT-compiled
    /// body, which is reached only after the caller's feature check passes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Argument?> CreateDataMappingFromObjectModelAsync(
        IDictionary<string, ParameterModel> modelBag,
        WorkflowDeserializerContext context
    )
    {
        // The "__type" entry names the argument type to build; without it the method returns null,
        // which the caller reports as a failed conversion.
        if (!modelBag.TryGetValue("__type", out var typeParamModel) || typeParamModel is null)
        {
            return null;
        }

        if (!GetInstantiatedTypeFromStr(typeParamModel, context, out var annotatedType) ||
            !annotatedType.IsSupportedArgumentType())
        {
            return null;
        }

        // For an annotated InArgument<Customer>, this gives Customer, whose public properties are
        // matched by name against the model bag.
        var deserializedType = annotatedType.GetGenericArguments()[0];
        var dataMappingPocoType = typeof(DataMappingPocoActivity<>).MakeGenericType(deserializedType);
        var dataMappingPocoActivity = (IDataMappingPocoActivity)Activator.CreateInstance(dataMappingPocoType)!;
        var mappingInputs = new List<MappingInput>();
        foreach (var prop in deserializedType.GetProperties())
        {
            // Properties with no entry in the bag get no MappingInput at all.
            if (!modelBag.TryGetValue(prop.Name, out var propValueModel))
            {
                continue;
            }

            // The default is InArgument of the property's type, e.g. InArgument<int> for an int
            // property. An expression model with a non-empty __type overrides it with the type
            // resolved against the workflow's namespace imports.
            var argType = typeof(InArgument<>).MakeGenericType(prop.PropertyType);
            if (propValueModel is ExpressionModel
                {
                    __type: { Length: > 0 } explicitArgTypeStr
                } &&
                _typeNameResolver.TryFindType(explicitArgTypeStr, context.AvailableNamespaceImports, out var explicitArgType))
            {
                argType = explicitArgType;
            }

            // An explicit type that is not an InArgument, such as an OutArgument, is reported and
            // skipped, so the remaining properties are still mapped when errors are not aborting.
            if (!argType.IsAssignableTo(typeof(InArgument)))
            {
                context.ThrowOrAddError(
                    $"Expected {prop.Name} to be given as an InArgument. Got {argType.GetClosedGenericTypeName(false)} instead."
                    , _deserializationOptions.AbortOnParameterError);
                continue;
            }

            var mappingInput = new MappingInput
            {
                PropertyName = prop.Name,
                PropertyType = argType.GetGenericArguments()[0]
            };
            // The input is added before its value is set, so a model that matches neither case
            // below keeps its entry with no Value assigned.
            mappingInputs.Add(mappingInput);
            switch (propValueModel)
            {
                case ExpressionModel expressionModel:
                    mappingInput.Value = (InArgument)await CreateObjectFromExpressionAsync(expressionModel, argType, context);
                    break;
                case StringLiteralModel stringModel:
                    mappingInput.Value = await ConvertStringToArgAsync(stringModel.Value, argType, context) as InArgument ??
                                         stringModel.Value.ConvertStringToType(argType) as InArgument;
                    break;
            }
        }

        dataMappingPocoActivity.MappingInputs = mappingInputs;
        // The argument of the annotated type takes the data-mapping activity as its expression, so
        // its value comes from that activity's mapped inputs.
        var arg = (Argument)Activator.CreateInstance(annotatedType)!;
        arg.Expression = (ActivityWithResult)dataMappingPocoActivity;
        return arg;
    }

    private static bool IsConversionValid(Type targetType, ParameterModel sourceModel)
    {
        if (!targetType.IsSupportedArgumentType())
        {
            return false;
        }

        // Closed generic arguments accept expressions, string literals and object models; list models are
        // accepted only when T is an enumerable that is neither a string nor a dictionary.
        if (targetType.IsConstructedGenericType)
        {
            return (sourceModel is ExpressionModel or StringLiteralModel or ObjectModel) ||
                   (targetType.GetGenericArguments()[0].IsEnumerableNonStringNonDict() &&
                    sourceModel is ParameterListModel);
        }

        // A bare non-generic Argument target accepts only an ExpressionModel carrying a __type;
        // every other model kind is rejected here.
        if (targetType == typeof(Argument) && (sourceModel is not ExpressionModel { __type: not null }))
        {
            return false;
        }

        // Other supported non-generic argument types accept any model kind.
        return true;
    }
}
