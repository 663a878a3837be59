// Stand-in for the activities contracts' code-analysis types: the flat tokens that the studio's
// expression tokenizers hand to activity packages, and a tokenized expression.
using System;
using System.Collections.Generic;

namespace UiPath.Activities.Contracts.CodeAnalysis
{
    /// <summary>What a flat token stands for in an expression.</summary>
    public enum TokenType
    {
        IdentifierName,
        IdentifierReference,
        ObjectCreation,
        LiteralUsage,
        Expression,
        Identifier,
        /// <summary>A quoted text (the designers name it under both names).</summary>
        String,
        StringLiteral = String,
        /// <summary>The kinds that the designers' expression helpers read from a finer tokenizer.</summary>
        Variable,
        Argument,
        ActivityArgument,
        Method,
        ClassReference,
        Constructor,
        Number,
        Literal,
        Text,
        LiteralOrExpression
    }

    /// <summary>A token of an expression: its text, kind and, where the studio knows it, the type it evaluates to.</summary>
    public class ExpressionToken
    {
        public virtual string StringRepresentation { get; set; }

        public virtual TokenType Type { get; set; }

        /// <summary>The type that the token's expression evaluates to; null when unknown.</summary>
        public virtual Type ExpressionType { get; set; }
    }

    /// <summary>One token of an expression: its text, kind, nesting depth and span.</summary>
    public class FlatExpressionToken : ExpressionToken
    {

        /// <summary>How deep the token's node lies below the expression's root node.</summary>
        public virtual int DepthLevel { get; set; }

        public virtual int StartPos { get; }

        public virtual int EndPos { get; }

        /// <summary>The argument texts of a call or object creation.</summary>
        public virtual string[] ArgumentExpressions { get; }

        /// <summary>The value's type where it is known (a literal's type, a variable's type from the context).</summary>
        public Type ExpressionType { get; set; }
    }

    /// <summary>An expression with its tokens and the assembly-qualified name of its type.</summary>
    public abstract class UiPathExpression
    {
        public abstract IEnumerable<FlatExpressionToken> GetTokens();

        public abstract string RawExpression { get; set; }

        public abstract string ExpressionType { get; set; }
    }
}
