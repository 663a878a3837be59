/*
 * Tokenizes an expression into identifiers and literals: it picks the analyzer registered for the
 * given language and converts each flat token it returns into a Token.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Api.Workflow.Expressions;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Expressions
{
    public sealed class AnalyzerExpressionService : IExpressionService
    {
        /// <summary>
        /// Static, so every instance of the service shares one factory.
        /// </summary>
        private static readonly ExpressionAnalyzerFactory _tokenizerFactory = new ExpressionAnalyzerFactory();

        public IEnumerable<Token> GetIdentifierAndLiteralList(string expression, string expressionLanguage)
        {
            var analyzer = _tokenizerFactory.GetIExpressionAnalyzer(expressionLanguage);
            // Passes null as the second argument; the analyzer runs immediately, but the Select
            // mapping is deferred until the result is enumerated.
            return analyzer.GetIdentifierAndLiteralList(expression, null).Select(a => FlatExpressionTokenToTokenMapper.Map(a));
        }
    }
}
