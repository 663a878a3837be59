using System.Collections;
using Newtonsoft.Json.Linq;
using UiPath.LanguageModel.Workflow.DynamicActivities;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.Helpers;

/// <summary>
/// Works out how a dynamic activity's field parameter becomes one of the activity's arguments: its
/// key, its direction and the name and expression of the argument.
/// </summary>
internal static class DapInference
{
    private const string OutputPrefix = "out_";

    /// <summary>
    /// The key of a field's argument: its identifier without the array marker and the output
    /// prefix, and without surrounding blanks ("Items[*]" gives "Items", "out_Id" gives "Id").
    /// </summary>
    public static string CreateTrimmedArgumentKey(string fieldId)
    {
        var key = (fieldId ?? string.Empty).Replace(DapConstants.FieldArrayMarker, string.Empty).Trim();
        return key.StartsWith(OutputPrefix, StringComparison.Ordinal) ? key.Substring(OutputPrefix.Length) : key;
    }

    /// <summary>
    /// The first argument added for a key is the field's input.
    /// </summary>
    public static bool IsInArgument(string expression, IList argumentCollection, string trimmedKey) =>
        !HasArgumentFor(argumentCollection, trimmedKey);

    /// <summary>
    /// An argument for a key that already has one is the field's output, which must be a place
    /// (a variable name) to write to.
    /// </summary>
    public static bool IsOutArgument(string expression, IList argumentCollection, string trimmedKey) =>
        HasArgumentFor(argumentCollection, trimmedKey) && !string.IsNullOrWhiteSpace(expression);

    /// <summary>
    /// Outputs are named with the "out_" prefix, inputs by their key; an empty expression gives
    /// no argument.
    /// </summary>
    public static (string argumentName, string expression, bool shouldKeepArgument) GetArgumentNameAndExpression(
        string trimmedKey, string expression, bool isIn, bool isFileResource, bool isOut)
    {
        var name = isOut && !isIn ? OutputPrefix + trimmedKey : trimmedKey;
        return (name, expression ?? string.Empty, !string.IsNullOrWhiteSpace(expression));
    }

    /// <summary>
    /// A file field takes the name that the configuration's Arguments entry for it gives (its Name,
    /// else its key); a file field with no entry there gives no argument.
    /// </summary>
    public static (string argumentName, string expression, bool shouldKeepArgument) GetResourceTypeArgument(
        string trimmedKey, string expression, bool isFileResource, bool isIn, bool isOut,
        IDictionary<string, JObject> arguments)
    {
        if (!isFileResource || arguments is null || !arguments.TryGetValue(trimmedKey, out var argument))
        {
            return (trimmedKey, expression ?? string.Empty, false);
        }

        var name = argument[DapConstants.FieldArgumentName]?.ToString();
        var (argumentName, expr, keep) = GetArgumentNameAndExpression(
            string.IsNullOrEmpty(name) ? trimmedKey : name, expression, isIn, true, isOut);
        return (argumentName, expr, keep);
    }

    private static bool HasArgumentFor(IList argumentCollection, string trimmedKey) =>
        argumentCollection?.OfType<DynamicActivityFieldArgument>().Any(a => a.ActivityParameterName == trimmedKey) ?? false;
}
