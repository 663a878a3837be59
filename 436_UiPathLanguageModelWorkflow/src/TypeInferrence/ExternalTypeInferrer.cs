/*
 * Resolves activity types through a platform resolver chosen by the activity's type name. Each
 * request carries the organization and tenant ids from the deserialization options, together with
 * a tree of the activity's properties. Before that tree is built, the generic activity type is
 * located, and values that come from force-value attributes are written into the caller's property
 * dictionary. When the platform needs a custom type, it calls back into this class, which checks
 * the bundle options and then hands the work to the JIT generator service. Job type resolution
 * always yields null.
 */
using System.Activities.ViewModels.Interfaces;
using System.Runtime.Loader;
using UiPath.Activities.Api.Base;
using UiPath.LanguageModel.Workflow.DynamicActivities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Platform.Autopilot;

namespace UiPath.LanguageModel.Workflow.TypeInferrence;

internal class ExternalTypeInferrer : IExternalTypeInferrer
{
    /// <summary>
    /// Caps how many generic arities are tried when looking up the activity type; with 1, only
    /// "Name`1" is tried.
    /// </summary>
    private static readonly int MaxGenericArgCount = 1; // Support only up to 1 generic arg for activity type

    private readonly ITypeNameResolver _typeNameResolver;
    private readonly IAccessProvider _accessProvider;
    private readonly IJitGeneratorService _jitGeneratorService;
    private readonly DeserializationOptions _options;

    public ExternalTypeInferrer(ITypeNameResolver typeNameResolver, IAccessProvider accessProvider, IJitGeneratorService jitGeneratorService, DeserializationOptions options)
    {
        _typeNameResolver = typeNameResolver;
        _accessProvider = accessProvider;
        _jitGeneratorService = jitGeneratorService;
        _options = options;
    }

    public async Task<Type> TryResolveActivityType(string genericActivityTypeStr, IDictionary<string, ParameterModel> props, WorkflowDeserializerContext context)
    {
        // The resolver is chosen from the type string alone, before any property data is built.
        var resolver = PlatformHelper.ResolveActivityTypeResolverUnsafe(genericActivityTypeStr);

        var request = new AutopilotActivityTypeResolveRequest
        {
            OrganizationId = _options.OrganizationId,
            TenantId = _options.TenantId,
            ActivityTypeWithoutGenericArgs = genericActivityTypeStr,
            Props = CreateAutopilotActivityProps(genericActivityTypeStr, props, context)
        };

        // GenerateCustomTypeAsync is passed as a callback, so the resolver can ask for
        // JIT-generated types while it resolves.
        var result = await resolver.TryResolveActivityType(request, _accessProvider, GenerateCustomTypeAsync);

        // A failed resolution returns null instead of throwing, so callers must test for null.
        if (result.Success)
        {
            return result.ActivityType;
        }

        return null;
    }

    /// <summary>
    /// Rejects any options wrapper whose BundleOptions is not a BundleOptions instance; otherwise
    /// it forwards all three arguments unchanged.
    /// </summary>
    private Task<Type> GenerateCustomTypeAsync(Type generatingActivityType, string customTypeName, BundleOptionsWrapper optionsWrapper)
    {
        if (optionsWrapper.BundleOptions is not BundleOptions options)
        {
            throw new ArgumentException("Invalid BundleOptions");
        }

        return _jitGeneratorService.GenerateCustomTypeAsync(generatingActivityType, customTypeName, options);
    }

    /// <summary>
    /// Always completes with null, so RunJobHandler always passes the model on to its next handler
    /// without adding job types.
    /// </summary>
    public async Task<JitUtils.JobTypes?> TryResolveJobTypes(string processName, WorkflowDeserializerContext context)
    {
        return null;
    }

    /// <summary>
    /// Turns the model's parameters into platform properties; forced attribute values are added to
    /// props first.
    /// </summary>
    private List<AutopilotActivityProperty> CreateAutopilotActivityProps(string activityTypeStr, IDictionary<string, ParameterModel> props, WorkflowDeserializerContext context)
    {
        Type resolvedType = null;
        // Tries each arity in turn and stops at the first match; for "Foo" with the cap at 1, only
        // "Foo`1" is looked up in the context's namespace imports.
        for (var i = 1; i <= MaxGenericArgCount; i++)
        {
            if (_typeNameResolver.TryFindType($"{activityTypeStr}`{i}", context.AvailableNamespaceImports, null, out resolvedType))
                break;
        }

        // The resolvedType should exist at this point as we lookup in the XamlDeserializer context.
        if (resolvedType == null)
        {
            // Throws when no arity matches, so non-generic activity types cannot be handled here.
            throw new ArgumentException($"Failed to resolve the closed generic type for {activityTypeStr}");
        }

        // Only public properties that carry the autopilot force-value attribute are collected.
        var propertiesWithForce = resolvedType
            .GetProperties()
            .Where(prop => prop.HasAutopilotForceValue());

        foreach (var prop in propertiesWithForce)
        {
            var forceAttribute = prop.GetAutopilotForceValueAttribute();
            // The attribute's Value property is read by reflection; a null value becomes an empty
            // string literal.
            var valueProp = forceAttribute.GetType().GetProperty("Value");
            var value = valueProp.GetValue(forceAttribute)?.ToString() ?? "";

            var parameterModel = new StringLiteralModel()
            {
                Value = value
            };
            // Writes into the caller's dictionary, overwriting any existing parameter of the same
            // name, so a forced value always takes precedence over the model's own.
            props[prop.Name] = parameterModel;
        }

        var result = new List<AutopilotActivityProperty>();

        // Each top-level entry becomes a named root property whose subtree is filled in
        // recursively.
        foreach (var (key, paramModel) in props)
        {
            var autopilotProp = new AutopilotActivityProperty() { Name = key };
            autopilotProp.Name = key;
            BuildAutopilotActivityPropsTree(autopilotProp, paramModel);
            result.Add(autopilotProp);
        }

        return result;
    }

    /// <summary>
    /// Recursively mirrors a parameter model into a property tree; model kinds not matched below
    /// leave the node with no value and no children.
    /// </summary>
    internal static void BuildAutopilotActivityPropsTree(AutopilotActivityProperty autopilotProp, ParameterModel paramModel)
    {
        switch (paramModel)
        {
            // String literals and expressions are leaves: their text goes into Value, and they get
            // no children.
            case StringLiteralModel:
            case ExpressionModel:
                autopilotProp.Value = ((IValueParameterModel)paramModel).Value;
                break;
            // List items become children without names, kept in list order.
            case ParameterListModel plm:
                foreach (var param in plm.Values)
                {
                    var autopilotPropChild = new AutopilotActivityProperty();
                    BuildAutopilotActivityPropsTree(autopilotPropChild, param);
                    autopilotProp.Children.Add(autopilotPropChild);
                }
                break;
            // Object properties and activity parameters become children named by their keys, so
            // nested activities are flattened into the same tree.
            case ObjectModel objm:
                foreach (var param in objm.Properties)
                {
                    var autopilotPropChild = new AutopilotActivityProperty() { Name = param.Key };
                    BuildAutopilotActivityPropsTree(autopilotPropChild, param.Value);
                    autopilotProp.Children.Add(autopilotPropChild);
                }
                break;
            case ActivityModel actm:
                foreach (var param in actm.Params)
                {
                    var autopilotPropChild = new AutopilotActivityProperty() { Name = param.Key };
                    BuildAutopilotActivityPropsTree(autopilotPropChild, param.Value);
                    autopilotProp.Children.Add(autopilotPropChild);
                }
                break;
        }
    }
}
