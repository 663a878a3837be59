/*
 * Finds the type of a variable by name in a workflow's LocationReferenceEnvironment, matching
 * names case-insensitively as Visual Basic does. The search starts at the given environment, moves
 * up through its parents, and stops at the first environment that holds a match. Two matches
 * within that one environment make the lookup ambiguous: ErrorMessage is set and null is returned.
 */
using Microsoft.CodeAnalysis.Scripting;
using System;
using System.Activities;

namespace UiPath.LanguageModel.Workflow.Conversion;

internal class ScriptAndTypeScope
{
    /// <summary>
    /// Stays empty until an ambiguous lookup, and later successful lookups do not clear it.
    /// </summary>
    public string ErrorMessage { get; private set; } = "";

    private readonly LocationReferenceEnvironment _environmentProvider;

    public ScriptAndTypeScope(LocationReferenceEnvironment environmentProvider)
    {
        _environmentProvider = environmentProvider;
    }

    public Type? FindVariable(string name)
    {
        LocationReference reference = null;
        var foundMultiple = false;
        // The null type argument is ignored by the case-insensitive name matcher.
        reference = FindLocationReferencesFromEnvironment(_environmentProvider, FindAllLocationReferenceMatch, name, null, out foundMultiple);
        if (reference != null)
        {
            if (foundMultiple)
            {
                ErrorMessage = string.Format(
                    "'{0}' is an ambiguous variable reference.  VisualBasic identifiers are case-insensitive.",
                    name);
                return null;
            }
            return reference.Type;
        }
        return null;
    }

    private delegate bool FindMatch(LocationReference reference, string targetName, Type targetType);

    private static bool FindAllLocationReferenceMatch(LocationReference reference, string targetName, Type targetType)
    {
        return string.Equals(reference.Name, targetName, StringComparison.OrdinalIgnoreCase);
    }

    private static LocationReference FindLocationReferencesFromEnvironment(LocationReferenceEnvironment environment, FindMatch findMatch, string targetName, Type targetType, out bool foundMultiple)
    {
        var env = environment;
        foundMultiple = false;
        while (env != null)
        {
            LocationReference previousMatch = null;
            foreach (var item in env.GetLocationReferences())
            {
                if (findMatch(item, targetName, targetType))
                {
                    // A second match in the same environment returns the first one with
                    // foundMultiple set. Outer environments are not searched once an inner one
                    // matched, so an inner variable shadows an outer one with the same name.
                    if (previousMatch != null)
                    {
                        foundMultiple = true;
                        return previousMatch;
                    }
                    previousMatch = item;
                }
            }

            if (previousMatch != null)
            {
                return previousMatch;
            }

            env = env.Parent;
        }
        return null;
    }
}
