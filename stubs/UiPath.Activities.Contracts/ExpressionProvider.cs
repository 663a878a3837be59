// Stand-in for the activities contracts' expression providers: an activity package's provider says
// whether it serves an expression context (the expressions of a workflow), writes the raw expression
// that binds a value under a name in the given direction, and previews expressions.
using System;
using System.Collections.Generic;

namespace UiPath.Activities.Contracts.CodeAnalysis
{
    public enum ExpressionDirection
    {
        In,
        Out,
        InOut
    }

    /// <summary>Where expressions are looked for; each context gives all the expressions it holds.</summary>
    public abstract class ExpressionContext
    {
        public abstract IEnumerable<UiPathExpression> GetAllExpressions();
    }

    /// <summary>A raw expression and the name of the type it gives.</summary>
    public class ExpressionProviderResult
    {
        public string RawExpression { get; set; }

        public string ExpressionTypeName { get; set; }
    }

    public abstract class ExpressionProvider : ExpressionPreviewProvider
    {
        public abstract bool Supports(ExpressionContext context);

        public abstract ExpressionProviderResult GenerateRawExpression(ExpressionContext context, Type type, string bindingName, ExpressionDirection direction);
    }
}

namespace UiPath.Activities.Contracts.Services
{
    using UiPath.Activities.Contracts.CodeAnalysis;

    /// <summary>An expression with the preview that stands for it.</summary>
    public class ExpressionWithPreview
    {
        public UiPathExpression Expression { get; set; }

        public ExpressionPreview ExpressionPreview { get; set; }
    }
}
