using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;


namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public static class TokenizedExpressionHelper
    {
        #region Constructor calls helper methods
        /// <summary>
        /// Gets the constructor name of a new object instanciation, e.g. `new List&lt;...&gt;(...)` returns "List&lt;...&gt;".
        /// </summary>
        /// <returns><c>null</c> if the expression is not an object instantiation</returns>
        private static string GetConstructorName(IEnumerable<FlatExpressionToken> tokens)
        {
            // Only the first token is checked; any type other than IdentifierName means no
            // constructor call.
            var firstToken = tokens?.FirstOrDefault();
            if (firstToken?.Type == TokenType.IdentifierName)
                return firstToken.StringRepresentation;
            
            return null;
        }

        /// <summary>
        /// Gets the underlying enumerable and yields key-value pairs that can be easily compared with constructor arguments.
        /// </summary>
        /// <returns>A tuple containing argument name (optional) and argument value.</returns>
        private static IEnumerable<(FlatExpressionToken argName, FlatExpressionToken argValue)> GetConstructorArgumentsMap(FlatExpressionToken[] tokens)
        {
            if (GetConstructorName(tokens) is null)
                yield break;

            // The first token is skipped, so the minimum is the depth of the argument level; with
            // only one token, Min returns int.MaxValue and the loop below never runs.
            int minDepthLevel = tokens.Min(t =>
                object.ReferenceEquals(t, tokens[0]) ? int.MaxValue : t.DepthLevel);

            for (int i = 1; i < tokens.Length; i++)
            {
                // A token at the argument depth with no deeper token before it is a positional
                // value.
                if (tokens[i].DepthLevel == minDepthLevel)
                    yield return (null, tokens[i]);
                else if ((i < tokens.Length - 1) &&
                    (tokens[i+1].DepthLevel == minDepthLevel))
                {
                    var current = tokens[i];
                    // A deeper token followed by one at the argument depth is read as a name and
                    // value pair; the value is consumed, so the loop skips it.
                    yield return (current, tokens[++i]);
                }
            }
        }

        /// <summary>
        /// Out warning argument described below.
        /// </summary>
        /// <param name="expressionTokens">(Relevant only tokens) The expression to analyze for potential arguments in the constructor and their values.</param>
        /// <param name="expectedConstructorName">The constructor name expected.</param>
        /// <param name="expectedArguments">The expected arguments, in the order listed.</param>
        /// <param name="warning">Notes any anomalies in the analysis.
        /// <list type="number"><item>The constructor name does not match the expected one.</item>
        /// <item>Named arguments were defined not in the same order as the constructor's signate defines.</item>
        /// <item>Unexpected argument. It can be a true mismatch or a named argument used with a misspelled key.</item>
        /// <item>The number of arguments is higher than expected.</item>
        /// </list>
        /// </param>
        /// <returns>If no anomalies for 1-2, contains a dictionary of {expected argument names, expression token of argument value} for the provided expression.
        /// On-purpose, this method does not check for missing but optional arguments or invalid keynames.</returns>
        public static IEnumerable<KeyValuePair<string, FlatExpressionToken>> TryGetConstructorExpressionArguments(
            IEnumerable<FlatExpressionToken> expressionTokens,
            string expectedConstructorName, IReadOnlyList<KeyValuePair<string, string>> expectedArguments,
            out string warning)
        {
            warning = null;
            var args = new List<KeyValuePair<string, FlatExpressionToken>>();

            var tokens = expressionTokens.ToArray();

            // 1. Check for mismatched constructor identifier name.
            string constructorName = GetConstructorName(tokens);
            // A null name, meaning no constructor, is not a mismatch; the map is then empty and an
            // empty list is returned.
            if (constructorName != null && constructorName != expectedConstructorName)
            {
                warning = string.Format(LocalizationResources.ExceptionMessages.ExpressionTokenizer_MismatchedConstructorIdentifier,
                                                    expectedConstructorName, constructorName);
                return null;
            }

            bool foundAtLeastOneArgumentAsNamed = false;
            int expectedArgIterator = 0;

            foreach (var exprArg in GetConstructorArgumentsMap(tokens))
            {
                // 2. Analyze named constructor arguments for duplicates and inconsistencies.
                if (exprArg.argName is null)
                {
                    // Once any named argument is seen, a later positional one is rejected and the
                    // whole result becomes null.
                    if (foundAtLeastOneArgumentAsNamed)
                    {
                        warning = LocalizationResources.ExceptionMessages.ExpressionTokenizer_OutOfPositionNamedArguments;
                        return null;
                    }

                    // 3. Ensure no unexpected arguments are present!
                    if (expectedArguments.Count <= expectedArgIterator)
                    {
                        warning = LocalizationResources.ExceptionMessages.ExpressionTokenizer_TooManyArgumentsInConstructor;
                        // Stops at the first extra argument but still returns the arguments
                        // gathered so far, with the warning set.
                        break;
                    }

                    args.Add(new KeyValuePair<string, FlatExpressionToken>(expectedArguments[expectedArgIterator].Key, exprArg.argValue));
                }
                // 4. Named argument. Assume that they are specified at the end or after identified separator tokens like `:` or similar
                else if (expectedArguments.Any(arg => exprArg.argName.StringRepresentation == arg.Value))
                {
                    var namedArg = expectedArguments.First(arg => exprArg.argName.StringRepresentation == arg.Value);
                    foundAtLeastOneArgumentAsNamed = true;
                    args.Add(new KeyValuePair<string, FlatExpressionToken>(namedArg.Key, exprArg.argValue));
                }
                else
                {
                    foundAtLeastOneArgumentAsNamed = true;
                    // An unknown name only sets the warning; it adds nothing and processing
                    // continues.
                    warning = string.Format(LocalizationResources.ExceptionMessages.ExpressionTokenizer_UnrecognizedArgument,
                                                    exprArg.argName.StringRepresentation);
                }
                // The position counter also advances for named arguments, so positional checks
                // count every argument seen.
                expectedArgIterator++;
            }

            return args;
        }
        #endregion

        /// <summary>
        /// Operators that compare against a value need a right operand; unary tests like IsTrue,
        /// IsEmpty or IsNumeric do not.
        /// </summary>
        public static bool RightOperandIsRequired(Operator conditionOperator)
        {
            switch (conditionOperator)
            {
                case Operator.Equals:
                case Operator.NotEquals:
                case Operator.GreaterThan:
                case Operator.GreaterThanOrEqual:
                case Operator.LessThan:
                case Operator.LessThanOrEqual:
                case Operator.StartsWith:
                case Operator.EndsWith:
                case Operator.Contains:
                    return true;
                default:
                    return false;
            }
        }
    }
}
