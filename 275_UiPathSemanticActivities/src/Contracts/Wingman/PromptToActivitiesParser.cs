using Newtonsoft.Json.Linq;
using static UiPath.Semantic.Activities.Contracts.Wingman.PromptToActivitiesGeneratorService;

namespace UiPath.Semantic.Activities.Contracts.Wingman;


internal static class PromptToActivitiesParser
{
    /// <summary>
    /// Turns a reply expression with "$name" references into a string expression: "'Hi ' + $user"
    /// becomes string.Concat("Hi ", user); "Hi $user" with a non-string or several variables
    /// becomes string.Format("Hi {0}", user).
    /// </summary>
    public static string ParseVariableExpression(string expression, (string Name, Type Type)[] variables)
    {
        string finalExpression = expression;

        // evaluate first case: 'something'+'something' . Return String.Concat
        if (expression.Contains("$") && expression.Contains(" + "))
        {
            // Only the exact " + " with surrounding spaces splits; "a+b" stays one piece and falls
            // through to the placeholder path.
            string[] splittedExpression = expression.Split(new[] { " + " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splittedExpression.Length; i++)
            {
                // Each quote is swapped on its own side, so a piece quoted on only one side gets a
                // lone double quote.
                if (splittedExpression[i].StartsWith("'")) // replace ' with "
                {
                    splittedExpression[i] = "\"" + splittedExpression[i].Substring(1, splittedExpression[i].Length - 1);
                }

                if (splittedExpression[i].EndsWith("'")) // replace ' with "
                {
                    splittedExpression[i] = splittedExpression[i].Substring(0, splittedExpression[i].Length - 1) + "\"";
                }

                if (splittedExpression[i].StartsWith("$")) // replace $ with ""
                {
                    splittedExpression[i] = splittedExpression[i].Substring(1, splittedExpression[i].Length - 1);
                }
            }

            return "string.Concat(" + string.Join(", ", splittedExpression) + ")";
        }

        List<(int Index, string LlMPlaceholder, string Expression, Type Type)> resolvedPlaceholders = new();
        // Longest names go first so that "$second_abc" claims its span before "$abc" can match
        // inside it.
        foreach ((string name, Type type) in variables.OrderByDescending(v => v.Name.Length))
        {
            string placeholder = "$" + name;
            // Only the first occurrence is recorded; later repeats of the same name are still
            // replaced by the Replace loop below.
            int placeholderIndex = finalExpression.IndexOf(placeholder, StringComparison.Ordinal);
            if (placeholderIndex >= 0 // skip variables that are not used in the expression
                && !resolvedPlaceholders.Any(x => placeholderIndex >= x.Index && placeholderIndex < x.Index + x.LlMPlaceholder.Length)) // skip substrings of other variables - e.g. if "abc" and "second_abc" are both variables and present in the expression, keep only the longer name's instance
            {
                resolvedPlaceholders.Add((placeholderIndex, placeholder, name, type));
            }
        }

        // evaluate second case: single string variables
        if (resolvedPlaceholders.Count == 1 && resolvedPlaceholders[0].Type == typeof(string)
            && expression.Trim() == resolvedPlaceholders[0].LlMPlaceholder)
        {
            return resolvedPlaceholders[0].Expression;
        }

        // Ordering by position makes {0}, {1}... follow the left-to-right order of the references.
        var placeholders = resolvedPlaceholders.OrderBy(x => x.Index).ToArray();

        foreach (int i in Enumerable.Range(0, placeholders.Length).OrderByDescending(i => placeholders[i].LlMPlaceholder.Length))
        {
            var stringIndex = $"{{{i}}}";
            // Replace hits every occurrence, so a repeated variable reuses the same index.
            finalExpression = finalExpression.Replace(placeholders[i].LlMPlaceholder, stringIndex);
        }
        
        // With no variables matched this still yields string.Format("text", ) with an empty
        // argument list.
        return $"string.Format(\"{finalExpression}\", {string.Join(", ", placeholders.Select(x => x.Expression))})";
    }

    /// <summary>
    /// Reads the steps of the service's answer: a JSON array of steps (at the root, or as the
    /// answer's first array) whose fields name the parts of a step in the service's snake case
    /// (description, method, method_type, id, variable, default_value).
    /// </summary>
    public static StepAction[] ParseResponse(string content)
    {
        var token = JToken.Parse(content);
        var steps = token as JArray ?? token.Children<JProperty>().Select(p => p.Value).OfType<JArray>().FirstOrDefault() ?? new JArray();
        return steps.OfType<JObject>()
            .Select(step => ParseStepAction(
                (string?)step["description"],
                (string?)step["method"],
                (string?)step["method_type"],
                (int?)step["id"],
                (string?)step["variable"],
                (string?)step["default_value"]))
            .ToArray();
    }

    private static StepAction ParseStepAction(string description, string method, string methodType, int? id, string variable, string defaultValue)
    {
        // The variable form needs a method type, an element id and a variable; otherwise the
        // method call text is parsed.
        return !string.IsNullOrWhiteSpace(methodType) && id != null && !string.IsNullOrWhiteSpace(variable)
            ? new StepAction(
                description,
                methodType, 
                id.Value,
                variable, 
                variable,
                ParseStringValue(defaultValue))
            : ParseStepAction(description, method);
    }

    private static StepAction ParseStepAction(string description, string method)
    {
        // Expects "name(id[,value])", e.g. "click(12)" gives "click", id 12, no value; input
        // without "(" throws on the slice.
        var argumentsStartIndex = method.IndexOf("(", StringComparison.Ordinal);
        var methodName = method[..argumentsStartIndex];
        // Only the first comma splits, so a value containing a comma is kept whole.
        var arguments = method[(argumentsStartIndex + 1)..^1].Split(new[] { ',' }, 2, StringSplitOptions.RemoveEmptyEntries);
        var id = int.Parse(arguments[0]);
        var value = arguments.Length > 1 ? ParseStringValue(arguments[1]) : null;

        return new StepAction(description, methodName, id, value?.Trim());
    }

    private static string? ParseStringValue(string argument)
    {
        var res = argument;
        // Strips one pair of single quotes only when both ends have one.
        if (res.StartsWith("'") && res.EndsWith("'"))
        {
            res = res[1..^1];
        }

        return res;
    }
}
