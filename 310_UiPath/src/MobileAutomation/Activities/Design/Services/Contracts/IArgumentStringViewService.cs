using System.Activities;
using System.Collections.Generic;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.Activities.Design.Services.Contracts
{
    internal interface IArgumentStringViewService
    {
        /// <summary>
        /// Returns null for blank input or, in XML mode, when the text cannot be converted to
        /// selector XML.
        /// </summary>
        InArgument<string> StringViewToArgument(string input, bool isXmlSyntax = true);

        /// <summary>
        /// Resolve variables and return a simple string that can be shown to the user or compared against.
        /// </summary>
        string StringViewToStringViewResolved(string input, IVariablesProvider variablesProvider);

        /// <summary>
        /// Resolve variables and return a simple string that can be shown to the user or compared against.
        /// </summary>
        string StringViewToStringViewResolved(string input, IVariablesProvider variablesProvider,
            out IEnumerable<string> undefinedVariables);

        /// <summary>
        /// Returns a literal unchanged, a single variable as {{name}}, and null for any expression
        /// that cannot be parsed.
        /// </summary>
        string ArgumentToStringView(InArgument<string> arg);
        string ExpressionToStringView(string expression);
        IEnumerable<string> GetUsedVariables(InArgument<string> arg);

        /// <summary>
        /// Returns the string view with resolved variables.
        /// If <paramref name="options"/> is null all missing variables are replaced with their counterpart (name with delimiters, {{variableName}})
        /// If <paramref name="options.UseWildcard"/> is true, all missing variables are replaced with <paramref name="options.WildcardValue"/>
        /// </summary>
        /// <param name="arg">The <see cref="InArgument{T}"/>to convert to string.</param>
        /// <param name="variablesProvider">The variables provider used to obtain the variable value.</param>
        /// <param name="options">Optional parameters to control how the missing variables are replaced.</param>
        /// <returns>A string that represents the given InArgument where the variables were replaced with their values.</returns>
        string ArgumentToStringViewResolved(InArgument<string> arg, IVariablesProvider variablesProvider,
            MissingVariableOptions options = null);

        string ArgumentToStringViewResolved(InArgument<string> arg, IVariablesProvider variablesProvider,
            out IEnumerable<string> undefinedVariables, MissingVariableOptions options = null);
        /// <summary>
        /// Returns only names that are valid identifiers for the project language, in order of
        /// appearance and possibly repeated.
        /// </summary>
        IEnumerable<string> ParseVariables(string text);
    }
}
