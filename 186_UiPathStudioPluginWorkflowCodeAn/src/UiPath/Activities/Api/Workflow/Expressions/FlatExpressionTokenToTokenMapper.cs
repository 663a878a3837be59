/*
 * Converts a FlatExpressionToken into a Token. The expression type and string representation are
 * copied unchanged. The TokenType enum value becomes its member name through the _tokens table.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Activities.Api.Expressions;

namespace UiPath.Activities.Api.Workflow.Expressions
{
    /// <summary>
    /// Maps <see cref="FlatExpressionToken"/> to Orchestrator <see cref="Token"/>
    /// </summary>
    public static class FlatExpressionTokenToTokenMapper
    {
        /// <summary>
        /// Each value is its key's member name via nameof, so renaming an enum member renames the
        /// emitted text too.
        /// </summary>
        private static readonly Dictionary<TokenType, string> _tokens = new()
{
            { TokenType.IdentifierReference, nameof(TokenType.IdentifierReference) },
            { TokenType.ObjectCreation, nameof(TokenType.ObjectCreation) },
            { TokenType.LiteralUsage, nameof(TokenType.LiteralUsage) },
        };

        /// <summary>
        /// Maps <see cref="FlatExpressionToken"/> to Orchestrator <see cref="Token"/>
        /// </summary>
        /// <param name="flatExpressionToken">The token's source</param>
        /// <returns><see cref="Token"/></returns>
        public static Token Map(FlatExpressionToken flatExpressionToken)
        {
            // The dictionary indexer throws KeyNotFoundException for any TokenType outside the
            // three listed, before the Token is built.
            var token = new Token
            {
                TokenType = _tokens[flatExpressionToken.Type],
                ExpressionType = flatExpressionToken.ExpressionType,
                StringRepresentation = flatExpressionToken.StringRepresentation,
            };
            return token;
        }
    }
}
