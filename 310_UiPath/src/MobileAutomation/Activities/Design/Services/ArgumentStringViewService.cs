/*
 * Converts between a string view, where variables appear as {{name}}, and InArgument<string>
 * values that are either a literal, a bare variable reference, or a string.Format("...", a, b)
 * text expression. StringViewToArgument builds arguments. ArgumentToStringExpanded and
 * ExpressionToStringExpanded parse them back, passing each variable name through a transform so
 * one parser serves display, resolution to default values from an IVariablesProvider, and
 * collection of used names. Quote and backslash escaping follow
 * ArgumentFactoryHelper.ProjectLanguage, and identifier checks use a CodeDom provider for that
 * language. Selector XML conversion and validation go through ISelectorService.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using UiPath.MobileAutomation.Activities.Design.Services.Contracts;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Selectors;
using UiPath.MobileAutomation.Utils;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.MobileAutomation.Activities.Design.Services
{
    internal class ArgumentStringViewService : IArgumentStringViewService
    {
        /// <summary>
        /// The same two-character sequences are also string.Format brace escapes, which is why
        /// markers get escaped along with the text in StringViewToArgument.
        /// </summary>
        public const string StartDelimiter = "{{";
        public const string EndDelimiter = "}}";

        private const string TextExpressionStart = "string.Format(\"";
        /// <summary>
        /// Accepted when parsing but never produced; it has the same length as TextExpressionStart,
        /// so one Length strips either prefix.
        /// </summary>
        private const string TextExpressionStartObsolete = "String.Format(\"";

        /// <summary>
        /// Closing quote of the format string; its last occurrence splits the text part from the
        /// argument list.
        /// </summary>
        private const string TextExpressionTextToVarsSeparator = "\"";
        private const string TextExpressionVarsSeparator = ", ";
        private const string TextExpressionEnd = ")";

        private const string WildcardValue = "*";

        private readonly CodeDomProvider _codeProvider;
        private readonly ISelectorService _selectorService;

        public ArgumentStringViewService(ISelectorService selectorService)
        {
            _selectorService = selectorService;
            // The provider's language is fixed when the service is constructed.
            _codeProvider = CodeDomProviderFactory.GetCodeDomProvider();
        }

        /// <summary>
        /// Example with isXmlSyntax false: "{{a}}" becomes a plain value argument for a, "Hi"
        /// becomes a literal, and "Hi {{a}} {{b}}" becomes string.Format("Hi {0} {1}", a, b).
        /// </summary>
        public InArgument<string> StringViewToArgument(string input, bool isXmlSyntax = true)
        {
            if (string.IsNullOrWhiteSpace(input))
                return null;

            var textToPutInArgument = input;

            //parse for variables
            var variableNames = ParseVariables(textToPutInArgument).Distinct().ToArray();

            //if only one variable and no other text, make a variable argument instead of text expression
            var firstVarName = variableNames.FirstOrDefault();
            // Compared against the trimmed input, so surrounding whitespace still yields a bare
            // variable reference rather than a format expression.
            if (variableNames.Length == 1 && !string.IsNullOrWhiteSpace(firstVarName) &&
                GetNameWithDelimiters(firstVarName) == input.Trim())
            {
                return ArgumentFactoryHelper.CreateValueArgument<string>(firstVarName);
            }

            // A failed XML conversion returns null; on success the converted text replaces the
            // input for all later steps, while variable names come from the original input.
            if (isXmlSyntax && !_selectorService.TryToXml(input, SelectorToXmlOptions.AddNamespaceDeclarations, out textToPutInArgument))
            {
                return null;
            }

            var varsNoQuotes = new StringBuilder();
            foreach (var varName in variableNames)
            {
                varsNoQuotes.Append($"{TextExpressionVarsSeparator}{varName}");
            }
                
            if (variableNames.Length == 0)
            {
                // No variables means no format call, just the (possibly converted) text as a
                // literal.
                return ArgumentFactoryHelper.CreateLiteralArgument(textToPutInArgument);
            }

            var sbInput = new StringBuilder(textToPutInArgument);

            // Doubles every brace so literal braces survive string.Format; the {{name}} markers
            // are doubled too, so each becomes {{{{name}}}}.
            StringFormatEscape(sbInput);

            for (var i = 0; i < variableNames.Length; i++)
            {
                var varName = variableNames[i];
                var varNameWrapped = GetNameWithDelimiters(varName);
                // The marker gets the same doubling so it matches the escaped text: "{{a}}"
                // becomes "{{{{a}}}}", which is replaced by "{0}" when i is 0.
                varNameWrapped = StringFormatEscape(varNameWrapped);
                var replaceWith = "{" + i + "}";

                sbInput = sbInput.Replace(varNameWrapped, replaceWith);
            }

            var textExp = sbInput.ToString();
            // Backslashes are escaped before quotes, so the backslashes that C# quote escaping
            // adds are not doubled again.
            textExp = EscapeSlashIfRequired(textExp);
            textExp = EscapeQuotes(textExp);
            var textExpression =
                $"{TextExpressionStart}{textExp}{TextExpressionTextToVarsSeparator}{varsNoQuotes}{TextExpressionEnd}";

            return ArgumentFactoryHelper.CreateValueArgument<string>(textExpression);
        }

        public string StringViewToStringViewResolved(string input, IVariablesProvider variablesProvider)
        {
            return StringViewToStringViewResolved(input, variablesProvider, out var undefinedVariables);
        }

        /// <summary>
        /// Replaces each {{name}} with the ToString of its default value from the provider; names
        /// with no value (unknown, null default, null provider) stay as {{name}} and are reported
        /// in undefinedVariables. Blank input is returned unchanged.
        /// </summary>
        public string StringViewToStringViewResolved(string input, IVariablesProvider variablesProvider,
            out IEnumerable<string> undefinedVariables)
        {
            undefinedVariables = Enumerable.Empty<string>();

            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            List<string> undefined = null;
            var matches = ParseVariables(input).Distinct();

            var sb = new StringBuilder(input);

            foreach (var varName in matches)
            {
                if (TryGetVariableValueAsString(varName, variablesProvider, out var value))
                {
                    sb.Replace(GetNameWithDelimiters(varName), value);
                }
                else
                {
                    // The list is allocated only on the first miss.
                    undefined ??= new List<string>();
                    undefined.Add(varName);
                }
            }

            undefinedVariables = undefined ?? Enumerable.Empty<string>();
            return sb.ToString();
        }

        public string ArgumentToStringView(InArgument<string> arg)
        {
            return ArgumentToStringExpanded(arg, GetNameWithDelimiters);
        }

        /// <summary>
        /// When TryGetInArgumentValue yields a value it is returned unchanged, without
        /// variableTransform; a text expression is parsed; anything else gives null.
        /// </summary>
        public string ArgumentToStringExpanded(InArgument<string> arg, Func<string, string> variableTransform)
        {
            if (arg == null)
                return null;

            if (arg.TryGetInArgumentValue(out string value))
            {
                return value;
            }

            if (!(arg.Expression is ITextExpression textExpression))
                return null;

            return ExpressionToStringExpanded(textExpression.ExpressionText, variableTransform);
        }

        public string ArgumentToStringViewResolved(InArgument<string> arg, IVariablesProvider variablesProvider,
            MissingVariableOptions options = null)
        {
            return ArgumentToStringViewResolved(arg, variablesProvider, out _, options);
        }

        /// <summary>
        /// A resolved value is kept only if it fits inside a single-quoted XML attribute or parses
        /// as a selector. Otherwise the name is recorded as undefined and replaced by the wildcard
        /// when options.UseWildcard is set, else by {{name}}. Null options means no wildcard.
        /// </summary>
        public string ArgumentToStringViewResolved(InArgument<string> arg, IVariablesProvider variablesProvider,
            out IEnumerable<string> undefinedVariables, MissingVariableOptions options = null)
        {
            List<string> undefined = null;

            // A null WildcardValue in the options falls back to "*".
            string wildcardValue = options?.WildcardValue ?? WildcardValue;
            bool wildcardForMissingVariables = options?.UseWildcard ?? false;

            var argStr = ArgumentToStringExpanded(arg, (varName) =>
            {
                if (TryGetVariableValueAsString(varName, variablesProvider, out var value))
                {
                    if (IsValidXmlString(value) || _selectorService.TryCreate(value, out _))
                    {
                        return value;
                    }
                }

                undefined ??= new List<string>();
                undefined.Add(varName);
                return wildcardForMissingVariables ? wildcardValue : GetNameWithDelimiters(varName);
            });

            undefinedVariables = undefined ?? Enumerable.Empty<string>();
            return argStr;
        }

        public string ExpressionToStringView(string expression)
        {
            return ExpressionToStringExpanded(expression, GetNameWithDelimiters);
        }

        /// <summary>
        /// An expression not shaped like string.Format("...") is accepted only as a bare identifier
        /// and passed to the transform, so "a" becomes "{{a}}" for display, while "a + b" gives
        /// null. Example of the format branch: string.Format("Hi {0}", a) yields "Hi {{a}}".
        /// </summary>
        public string ExpressionToStringExpanded(string expression, Func<string, string> variableTransform)
        {
            if (expression is null)
            {
                return null;
            }

            var startsWithExpression = expression.StartsWith(TextExpressionStart)
                                       || expression.StartsWith(TextExpressionStartObsolete);
            var endsWithExpression = expression.EndsWith(TextExpressionEnd);
            if (!startsWithExpression || !endsWithExpression)
            {
                if (!_codeProvider.IsValidIdentifier(expression)) 
                    return null;

                return variableTransform(expression);
               
            }

            var textExpr = expression.Substring(TextExpressionStart.Length);
            textExpr = textExpr.Substring(0, textExpr.Length - TextExpressionEnd.Length);

            // The last quote is used because the text part may contain escaped quotes while the
            // variable list holds none.
            var lastIndexOf = textExpr.LastIndexOf(TextExpressionTextToVarsSeparator, StringComparison.OrdinalIgnoreCase);
            if (lastIndexOf == -1)
            {
                return null;
            }

            var textPart = textExpr.Substring(0, lastIndexOf);
            var varsPart = textExpr.Substring(lastIndexOf + TextExpressionTextToVarsSeparator.Length);
            // No ", " after the quote means there are no arguments, and the expression is
            // rejected.
            if (!varsPart.StartsWith(TextExpressionVarsSeparator))
            {
                return null;
            }

            varsPart = varsPart.Substring(TextExpressionVarsSeparator.Length);

            var varNames = varsPart.Split(new[] { TextExpressionVarsSeparator }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < varNames.Length; i++)
            {
                varNames[i] = variableTransform.Invoke(varNames[i]);
            }

            try
            {
                // Unescaping runs in the reverse order of StringViewToArgument: quotes first, then
                // backslashes.
                textPart = UnescapeQuotes(textPart);
                textPart = UnescapeSlashIfRequired(textPart);
                // string.Format fills in the transformed names and collapses doubled braces back
                // to single ones. A placeholder index beyond the name count throws, which is
                // traced and turned into null.
                textPart = string.Format(textPart, varNames);
            }
            catch (Exception ex)
            {
                ex.Trace(TraceEventType.Error);
                return null;
            }

            return textPart;
        }

        /// <summary>
        /// Records names through the transform hook, in argument-list order; literals, null
        /// arguments and non-text expressions give an empty list.
        /// </summary>
        public IEnumerable<string> GetUsedVariables(InArgument<string> arg)
        {
            var variables = new List<string>();
            ArgumentToStringExpanded(arg, variable =>
            {
                variables.Add(variable);
                return GetNameWithDelimiters(variable);
            });

            return variables;
        }

        /// <summary>
        /// Lazy scan for {{...}} pairs; the next search resumes just after the start delimiter.
        /// Example: "{{a}} and {{1x}} {{b" yields only "a", because 1x is not a valid identifier
        /// and the last marker is never closed.
        /// </summary>
        public IEnumerable<string> ParseVariables(string text)
        {
            var sIndex = 0;
            while (true)
            {
                sIndex = text.IndexOf(StartDelimiter, sIndex, StringComparison.OrdinalIgnoreCase);
                if (sIndex < 0)
                    yield break;
                sIndex += StartDelimiter.Length;

                var eIndex = text.IndexOf(EndDelimiter, sIndex, StringComparison.OrdinalIgnoreCase);
                if (eIndex < 0)
                    yield break;

                var variableName = text.Substring(sIndex, eIndex - sIndex);
                if (_codeProvider.IsValidIdentifier(variableName))
                    yield return variableName;
            }
        }

        public static string GetNameWithDelimiters(string varName)
        {
            return StartDelimiter + varName + EndDelimiter;
        }

        /// <summary>
        /// Parsing fails when the value holds a single quote, '&lt;' or a bare '&amp;', since it is
        /// placed inside a single-quoted attribute; for example "a&lt;b" returns false.
        /// </summary>
        private static bool IsValidXmlString(string value)
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml("<root a='" + value + "'/>");
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the name is blank, the provider is null, the entry is unknown, or the
        /// default is null; varValue is then empty.
        /// </summary>
        private static bool TryGetVariableValueAsString(string varName, IVariablesProvider variablesProvider,
            out string varValue)
        {
            varValue = string.Empty;
            if (string.IsNullOrWhiteSpace(varName) || variablesProvider is null ||
                !variablesProvider.TryGetDefaultVariableValueAsObject(varName, out var varValue2) ||
                varValue2 is null)
            {
                return false;
            }


            varValue = varValue2.ToString();
            return true;
        }

        private static void StringFormatEscape(StringBuilder sbInput)
        {
            sbInput.Replace("{", StartDelimiter);
            sbInput.Replace("}", EndDelimiter);
        }

        private static string StringFormatEscape(string input)
        {
            input = input.Replace("{", StartDelimiter);
            input = input.Replace("}", EndDelimiter);
            return input;
        }
        

        /// <summary>
        /// Only C# literals need doubled backslashes; VB treats backslash as an ordinary character.
        /// </summary>
        private static string EscapeSlashIfRequired(string value)
        {
            if (!string.IsNullOrWhiteSpace(value) &&
                ArgumentFactoryHelper.ProjectLanguage == Language.CSharp && value.Contains("\\"))
            {
                value = value.Replace("\\", "\\\\");
            }

            return value;
        }

        private static string EscapeQuotes(string value)
        {
            // C# writes a quote as \" and VB as "".
            return value.Replace("\"", ArgumentFactoryHelper.ProjectLanguage == Language.CSharp ? "\\\"" : "\"\"");
        }

        private static string UnescapeQuotes(string value)
        {
            return value.Replace(ArgumentFactoryHelper.ProjectLanguage == Language.CSharp ? "\\\"" : "\"\"", "\"");
        }

        private static string UnescapeSlashIfRequired(string value)
        {
            if (ArgumentFactoryHelper.ProjectLanguage == Language.CSharp &&
                !string.IsNullOrWhiteSpace(value) && value.Contains("\\"))
            {
                value = value.Replace("\\\\", "\\");
            }

            return value;
        }
    }
}
