/*
 * Concrete UiPathExpression that holds a token list and the raw expression text. The constructor
 * enumerates the given tokens once and copies them into its own list, and GetTokens returns that
 * list. The parameterless constructor gives no tokens and an empty string. ExpressionType is never
 * set by either constructor.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;


namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public sealed class UiPathExpressionImplementation : UiPathExpression
    {
        public UiPathExpressionImplementation() : this(Enumerable.Empty<FlatExpressionToken>(), string.Empty)
        { }

        private readonly List<FlatExpressionToken> _tokens = new List<FlatExpressionToken>();

        public UiPathExpressionImplementation(IEnumerable<FlatExpressionToken> tokens, string rawExpression)
        {
            this.RawExpression = rawExpression;
            this._tokens.AddRange(tokens);
            this.RawExpression = rawExpression;
        }

        public override IEnumerable<FlatExpressionToken> GetTokens() => this._tokens;

        public override string RawExpression { get; set; }

        public override string ExpressionType { get; set; }
    }
}
