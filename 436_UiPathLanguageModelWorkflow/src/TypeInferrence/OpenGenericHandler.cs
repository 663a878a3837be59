/*
 * Finds the concrete Type for an activity model whose type string may name an open or constrained
 * generic. It falls through several strategies: inferring arguments from constraints, a
 * DefaultTypeArgumentAttribute, the type of a variable bound to an input argument, or a fallback
 * activity. Depending on options, failures either throw or are appended to context.Errors, and
 * result is left as it came in. InternalHandle writes result first, then Handle forwards the model
 * and that result to NextHandler, which can read or replace it.
 */
namespace UiPath.LanguageModel.Workflow.TypeInferrence;

using System.Activities;
using System.Activities.Presentation;
using System.Collections;
using System.Collections.Immutable;
using System.Reflection;
using System.Text.RegularExpressions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

internal class OpenGenericHandler : IActivityModelHandler, IOpenGenericHandler
{
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly DeserializationOptions _options;

    public IActivityModelHandler NextHandler { private get; set; }

    public OpenGenericHandler(ITypeNameResolver typeNameResolver, DeserializationOptions options)
    {
        _typeNameResolver = typeNameResolver;
        _options = options;
    }

    /// <summary>
    /// Handles a model with an open generic type
    /// </summary>
    /// <param name="model">The activity parameters as a key-value pair dictionary.</param>
    /// <param name="context">The workflow generator context containing data about the workflow.</param>
    /// <param name="result">The activity type</param>
    public void Handle(ActivityModel model, WorkflowGeneratorContext context, ref Type result)
    {
        InternalHandle(model, context, ref result);
        NextHandler?.Handle(model, context, ref result);
    }

    private void InternalHandle(ActivityModel model, WorkflowGeneratorContext context, ref Type result)
    {
        // Resolution is attempted once up front; modelType is only meaningful when isTypeResolved
        // is true.
        var isTypeResolved = _typeNameResolver.TryFindType(model.Type, context.NamespaceImports, out var modelType);

        // Constrained open generic
        if (HasTypeConstraints(model.Type, out var constrainedGenericTypeDef, context.NamespaceImports))
        {
            // Constraint-based inference runs only when the name is unknown or resolves to an open
            // definition. A resolved closed type skips both this branch and the later ones,
            // reaching the final assignment.
            if (
                !isTypeResolved /* Not found or unregistered open generic type */
                || (isTypeResolved && modelType.IsGenericTypeDefinition && !modelType.IsConstructedGenericType) /* Registered open generic type with unresolved args */
                )
            {
                // When nothing satisfies the constraints, argsType is null and the error names
                // fallbackGenericType instead.
                var (argsType, fallbackGenericType) = TypeUtils.TryGetInferredGenericTypes(constrainedGenericTypeDef);
                if (argsType is null)
                {
                    WorkflowUtils.ThrowOrAddError(
                        $"Could not resolve activity of type {model.Type}." +
                        $" Did not find any implementations of {fallbackGenericType.FullName}.",
                        _options.AbortOnTypeError,
                        context.Errors);
                    return;
                }

                // MakeGenericType needs argsType to hold exactly as many types as the definition
                // has generic parameters.
                result = constrainedGenericTypeDef.MakeGenericType(argsType.ToArray());
                return;
            }
        }

        if (!isTypeResolved)
        {
            if (DeserializerUtils.HasSingleGenericArg(model.Type, out var genericTypeStr, out var genericArgTypeStr))
            {
                // constrainedGenericTypeDef is still set when the `1 definition was found but
                // lacked constraints, so a default type argument can apply to unconstrained
                // generics too.
                var defaultTypeArg = constrainedGenericTypeDef != null
                    ? GetDefaultTypeArgument(constrainedGenericTypeDef)
                    : null;
                if (defaultTypeArg != null)
                {
                    result = constrainedGenericTypeDef.MakeGenericType(defaultTypeArg);
                    return;
                }

                // Inference from the context is tried only when the generic definition exists but
                // the written type argument does not resolve.
                if (IsGenericArgInvalid(genericTypeStr, genericArgTypeStr, context.NamespaceImports))
                {
                    // Try to set the generic type arg from context
                    result = TryInferClosedGenericTypeFromArg(model, genericTypeStr, context);
                    if (result is not null)
                    {
                        return;
                    }
                }
            }

            // Parameters are cleared before switching to the fallback type, and the message goes
            // to Errors without consulting AbortOnTypeError.
            if (_options.UseFallbackActivity)
            {
                context.Errors.Add(
                    $"{model.Type} couldn't be resolved," +
                    $" so {DeserializerUtils.FallbackActivityType} was used instead.");
                model.Params.Clear();

                result = DeserializerUtils.FallbackActivityType;
                return;
            }

            WorkflowUtils.ThrowOrAddError(
                "Could not resolve activity of type " + model.Type,
                _options.AbortOnTypeError,
                context.Errors);
            return;
        }
        else if (isTypeResolved && modelType.IsGenericTypeDefinition && !modelType.IsConstructedGenericType)
        {
            // Not Constrained Open generic
            result = TryInferClosedGenericTypeFromArg(
                model,
                modelType.FullName[..modelType.FullName.IndexOf('`')],
                context);
            // FullName is cut at the backtick, so System.Activities.Statements.ForEach`1 becomes
            // System.Activities.Statements.ForEach; TryInferClosedGenericTypeFromArg then
            // re-appends `1.
            return;
        }

        // Reached only for a resolved type that is not an open definition, which is returned
        // unchanged.
        result = modelType;
    }

    /// <summary>
    /// Only single-parameter generics are considered. The first DefaultTypeArgumentAttribute found,
    /// inherited ones included, supplies the argument; otherwise the result is null.
    /// </summary>
    private Type GetDefaultTypeArgument(Type type)
    {
        if (type.GetGenericArguments().Length == 1)
        {
            return type
                .GetCustomAttributes(true).OfType<DefaultTypeArgumentAttribute>()
                .FirstOrDefault()
                ?.Type;
        }

        return null;
    }

    /// <summary>
    /// Check if the open generic type is constrained, e.g.: ForEach`1 -> IEnumerable`1 -> T
    /// </summary>
    /// <param name="typeStr">Open generic type string</param>
    /// <param name="genericType">Type definition of the constrained type, null if not found</param>
    private bool HasTypeConstraints(string typeStr, out Type genericType, IEnumerable<string> namespaces)
    {
        genericType = null;

        // Matches names ending in <...> or `1 and lazily captures the prefix, e.g. ForEach<Int32>
        // and ForEach`1 both give ForEach, while a name with neither ending fails.
        var match = Regex.Match(typeStr, @"^(.+?)(?:\<.+\>|\`1)$");
        if (!match.Success)
        {
            return false;
        }

        var genericTypeNameStr = match.Groups[1].Value;
        // The lookup always uses arity 1, so generics with more parameters are never found through
        // this path.
        if (!_typeNameResolver.TryFindType(genericTypeNameStr + "`1", namespaces, out genericType))
        {
            return false;
        }

        // Every generic parameter must carry at least one constraint; a single unconstrained
        // parameter makes the check return false, while genericType stays set.
        foreach (var genericArg in genericType.GetGenericArguments())
        {
            if (!genericArg.GetGenericParameterConstraints().Any())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false when the generic definition itself can't be found, so a missing definition is
    /// not reported as an invalid argument.
    /// </summary>
    private bool IsGenericArgInvalid(string genericType, string genericArgType, IEnumerable<string> namespaces)
    {
        if (!_typeNameResolver.TryFindType(genericType + "`1", namespaces, out var _))
        {
            return false;
        }

        return !_typeNameResolver.TryFindType(genericArgType, namespaces, out var _);
    }

    private Type TryInferClosedGenericTypeFromArg(
        ActivityModel model,
        string genericTypeStr,
        WorkflowGeneratorContext context)
    {
        if (!_typeNameResolver.TryFindType(genericTypeStr + "`1", context.NamespaceImports, out var baseGeneric))
        {
            WorkflowUtils.ThrowOrAddError(
                "Could not resolve the generic type for the activity of type " + model.Type,
                _options.AbortOnTypeError,
                context.Errors);
            return null;
        }

        // Only the first generic parameter's name is used, consistent with the single-argument
        // lookups above.
        var genericTypeParamName = baseGeneric.GetGenericArguments()[0].Name;
        // Candidates are the InArgument or InOutArgument properties for which the model actually
        // supplies a parameter.
        var inProperties = baseGeneric.GetProperties()
           .Where(prop =>
                model.Params.ContainsKey(prop.Name)
                  && (prop.PropertyType.IsAssignableTo(typeof(InArgument))
                       || prop.PropertyType.IsAssignableTo(typeof(InOutArgument))))
           .ToImmutableArray();

        // A property whose type mentions the class's type parameter at any depth is preferred,
        // e.g. InArgument<IEnumerable<T>> on a generic over T; otherwise the first candidate is
        // taken.
        var inProperty = inProperties.FirstOrDefault(prop => HasNestedGenericTypeParam(prop.PropertyType, genericTypeParamName)) ?? inProperties.FirstOrDefault();

        var param = inProperty != null
            ? MakeGenericTypeFromInputVariable(inProperty.Name, model.Params, baseGeneric, context)
            : null;

        if (param is null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Could not infer the generic argument type for the activity of type {model.Type}. No input argument found.",
                _options.AbortOnTypeError,
                context.Errors);
            return null;
        }

        return param;
    }

    /// <summary>
    /// DeclaringMethod == null excludes method type parameters, so only a type-level parameter with
    /// that name counts; the recursion walks nested type arguments.
    /// </summary>
    private bool HasNestedGenericTypeParam(Type propType, string typeParamName)
    {
        var genericArgs = propType.GetGenericArguments();
        return genericArgs.Any(arg => arg.IsGenericParameter
                                        && arg.DeclaringMethod == null
                                        && arg.Name == typeParamName)
                || genericArgs.Any(arg => HasNestedGenericTypeParam(arg, typeParamName));
    }

    private Type MakeGenericTypeFromInputVariable(
        string targetProp,
        IDictionary<string, ParameterModel> modelParams,
        Type baseGeneric,
        WorkflowGeneratorContext context)
    {
        var varName = DeserializerUtils.GetPropertyExpressionFromParams(modelParams, targetProp);
        if (varName is null)
        {
            return null;
        }

        varName = DeserializerUtils.ReplaceVariableReferences(varName, context);
        // A variable with no known type makes the activity generic over object instead of failing.
        if (!context.TryGetVariableType(varName, out var genericArg))
        {
            return baseGeneric.MakeGenericType(typeof(object));
        }

        // Arrays give their element type and constructed generics give their first argument, e.g.
        // both a String[] and a List<String> variable yield String; any other type is used
        // directly.
        if (genericArg.IsArray)
        {
            genericArg = genericArg.GetElementType();
        }
        else if (genericArg.IsConstructedGenericType)
        {
            genericArg = genericArg.GetGenericArguments()[0];
        }

        var inferredType = baseGeneric.MakeGenericType(genericArg);

        return inferredType;
    }
}
