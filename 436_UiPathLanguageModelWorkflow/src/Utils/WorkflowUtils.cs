/*
 * Static helpers shared across workflow generation: building In, Out and InOut arguments that wrap
 * C# or Visual Basic expressions, parsing dependency strings and project JSON, and reporting
 * errors by throwing or collecting them. It also holds reflection checks on activity types and
 * properties. Attributes are matched by type name rather than by type, so any attribute class with
 * the matching name counts. The static constructor caches the non-public
 * Activity.ImplementationChildren property for IsImplementationChild.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.XamlIntegration;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.Shared;

namespace UiPath.LanguageModel.Workflow.Utils;

internal static class WorkflowUtils
{
    private static readonly PropertyInfo _implementationChildrenProperty;

    static WorkflowUtils()
    {
        // The null-forgiving operator assumes the property exists on Activity; it is looked up
        // once for all calls.
        _implementationChildrenProperty = typeof(Activity).GetProperty(
            "ImplementationChildren",
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty)!;
    }

    /// <summary>
    /// Instantiates argType through its parameterless constructor and fills in its expression.
    /// Returns null when creation fails, the source can't be converted, or the argument kind is
    /// unsupported. The language defaults to C#.
    /// </summary>
    public static Argument? CreateArgumentFromObject(
        Type argType,
        object source,
        AutopilotExpressionLanguage? expressionLang = null)
    {
        expressionLang ??= AutopilotExpressionLanguage.CSharp;

        var instance = (Argument?)Activator.CreateInstance(argType);
        if (instance is null)
        {
            return null;
        }

        // Non-generic argument types fall back to object as the expression's type argument.
        var genericArg = instance.GetType().GenericTypeArguments.FirstOrDefault() ?? typeof(object);

        // Early-out: If the source is NOT text but rather serializable object, try to create an InitializerExpression out of it
        if (source is not string)
        {
            var sourceType = source.GetType();
            // A non-string source must be enumerable and assignable to the argument's type
            // argument, e.g. a List<String> for InArgument<List<String>>; anything else yields
            // null.
            if (!genericArg.IsAssignableFrom(sourceType) || !typeof(IEnumerable).IsAssignableFrom(sourceType))
            {
                return null;
            }

            var expression = DeserializerUtils.ConvertEnumerableToInitializerExpression(
                (IEnumerable)source,
                genericArg);
            if (expression is null)
            {
                return null;
            }
            source = expression;
        }

        // At this point source holds either the original text or the initializer expression
        // produced above.
        return SetArgumentInnerExpression(instance, (string)source, expressionLang.Value)
            ? instance
            : null;
    }

    public static bool SetArgumentInnerExpression(
        Argument arg,
        string expressionText,
        AutopilotExpressionLanguage expressionLang)
    {
        var argTypeName = arg.GetType().Name;
        var genericArg = arg.GetType().GenericTypeArguments.FirstOrDefault() ?? typeof(object);

        Type genericExpressionType;

        // Dispatch is by substring of the type name, with InArgument tested first; InOutArgument
        // does not contain "InArgument", so it reaches the reference branch. Inputs get value
        // expressions and outputs get reference expressions.
        if (argTypeName.Contains("InArgument"))
        {
            genericExpressionType = expressionLang == AutopilotExpressionLanguage.CSharp
                ? typeof(CSharpValue<>)
                : typeof(VisualBasicValue<>);
        }
        else if (argTypeName.Contains("InOutArgument") || argTypeName.Contains("OutArgument"))
        {
            genericExpressionType = expressionLang == AutopilotExpressionLanguage.CSharp
                ? typeof(CSharpReference<>)
                : typeof(VisualBasicReference<>);
        }
        else
        {
            // Unsupported Argument type for input/output
            return false;
        }

        // Null or empty text clears the expression but still returns true. Otherwise the
        // expression type is closed over the argument's type argument and constructed from the
        // text.
        arg.Expression = string.IsNullOrEmpty(expressionText)
            ? null
            : (ActivityWithResult)Activator.CreateInstance(
                genericExpressionType.MakeGenericType(genericArg),
                [expressionText])!;

        return true;
    }

    public static bool IsSupportedArgumentType(this Type type) =>
        typeof(InArgument).IsAssignableFrom(type) ||
        typeof(OutArgument).IsAssignableFrom(type) ||
        typeof(InOutArgument).IsAssignableFrom(type);

    // PackageId/PackageVersion which are optional
    // UiPath.Orchestrator.Client
    // UiPath.Orchestrator.Client, v20.12.3-20220119.6
    public static (string PackageId, string PackageVersion) ParseDependencyName(string dependency)
    {
        // Splits on commas, dropping empty parts and trimming the rest; e.g. "Pkg, v1.2.3" gives
        // ("Pkg", "1.2.3") and "Pkg" gives ("Pkg", "*"). Parts after the second are ignored, and a
        // string with no non-empty part leaves name empty, so name[0] throws.
        var name = dependency
            .Split([','], StringSplitOptions.RemoveEmptyEntries)
            .Select(s => s.Trim()).ToArray();

        return (
            name[0],
            name.Length > 1 ? name[1].TrimStart('v') : "*");
    }

    public static (IEnumerable<string> Packages, string ExpressionLanguage, TargetFramework TargetFramework) ParseDependencyPackages(
            string projectJsonPath)
    {
        // The file is read once to validate the JSON, so malformed content surfaces as
        // InvalidOperationException, and then read again to deserialize.
        if (projectJsonPath == null)
        {
            throw new InvalidOperationException("Failed to parse the package references due to missing JSON path.");
        }

        try
        {
            _ = JToken.Parse(File.ReadAllText(projectJsonPath));
        }
        catch (Exception)
        {
            throw new InvalidOperationException("Failed to parse the package reference due to invalid JSON.");
        }

        // Unknown JSON members are ignored. Each dependency becomes a string such as "Pkg, v1.0",
        // the form ParseDependencyName splits back apart.
        var deserializerSettings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore };
        var projectJson = JsonConvert.DeserializeObject<ProjectJson>(File.ReadAllText(projectJsonPath), deserializerSettings);
        return (projectJson.Dependencies.Select(package => package.Key + ", v" + package.Value).ToList(), projectJson.ExpressionLanguage, projectJson.TargetFramework);
    }

    /// <summary>
    /// Either throws or records the message, never both; the callers shown here return right after
    /// it in the non-throwing case.
    /// </summary>
    public static void ThrowOrAddError(string errMessage, bool doThrow, ConcurrentBag<string> errors)
    {
        if (doThrow)
        {
            throw new InvalidOperationException(errMessage);
        }

        errors.Add(errMessage);
    }

    public static ActivityModel CreateTriggerModel(string displayName, string type) =>
    new()
    {
        DisplayName = displayName,
        Type = type,
        IsDynamic = false
    };

    /// <summary>
    /// First throws when no attribute with that name is present, so HasAutopilotForceValue should
    /// be checked beforehand.
    /// </summary>
    public static object GetAutopilotForceValueAttribute(PropertyInfo propType) =>
        Attribute.GetCustomAttributes(propType, true).First(attr => attr.GetType().Name == "AutopilotForceValueAttribute");

    public static bool IsObsolete(PropertyInfo propType) =>
        propType.GetCustomAttributes(true).Any(a => a is ObsoleteAttribute);

    /// <summary>
    /// The attribute counts whether it sits on the property or on the property's declared type.
    /// </summary>
    public static bool HasAutopilotIgnored(PropertyInfo propType) =>
        HasAttributeByName(propType, "AutopilotIgnoredAttribute")
        || HasAttributeByName(propType.PropertyType, "AutopilotIgnoredAttribute");

    public static bool HasAutopilotForceValue(PropertyInfo propType) =>
        HasAttributeByName(propType, "AutopilotForceValueAttribute");

    public static bool HasAttributeByName(PropertyInfo propType, string attributeName) =>
        Attribute.GetCustomAttributes(propType, true).Where(attr => attr.GetType().Name == attributeName).Any();

    public static bool HasAttributeByName(Type type, string attributeName) =>
        Attribute.GetCustomAttributes(type, true).Where(attr => attr.GetType().Name == attributeName).Any();

    /// <summary>
    /// The parent type's attributes are included, so a class-level attribute applies to every
    /// property of that class.
    /// </summary>
    public static bool HasAutopilotCustomInit(Type parentType, PropertyInfo propType) =>
        Attribute.GetCustomAttributes(propType, true)
            .Concat(parentType.GetCustomAttributes(true))
            .Where(attr => attr.GetType().Name == "AutopilotCustomInitAttribute")
            .Any();

    /// <summary>
    /// Returns false for an empty list or a value that is not IEnumerable&lt;object&gt;; every
    /// element must be a non-null workflow activity that is not a text expression.
    /// </summary>
    public static bool IsWorkflowActivityEnumerable(this object propValue) =>
        propValue is IEnumerable<object> objList
        && objList.Any()
        && objList.All(value =>
            value is not null
            && IsWorkflowActivity(value.GetType())
            && !(value is ITextExpression));

    /// <summary>
    /// Activities that are also text or value-serializable expressions are not counted as workflow
    /// activities.
    /// </summary>
    public static bool IsWorkflowActivity(this Type propType) =>
        propType.IsAssignableTo(typeof(Activity))
        && !propType.IsAssignableTo(typeof(ITextExpression))
        && !propType.IsAssignableTo(typeof(IValueSerializableExpression));

    public static bool IsOrWrapsExpression(this Type type) =>
        type.IsAssignableTo(typeof(Argument))
        || type.IsAssignableTo(typeof(ITextExpression))
        || type.IsAssignableTo(typeof(IValueSerializableExpression));

    /// <summary>
    /// Reads the cached non-public property by reflection and casts its value to
    /// IList&lt;Activity&gt; before the membership check.
    /// </summary>
    public static bool IsImplementationChild(Activity parentActivity, Activity childActivity) =>
        ((IList<Activity>)_implementationChildrenProperty.GetValue(parentActivity)!).Contains(childActivity);
}
