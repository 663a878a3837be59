// Stand-in for the activities contracts' expression previews: a provider turns an expression into
// the readable text (and icon) that the designer shows in place of the raw expression; null when
// it has none for that expression. The studio asks each registered provider in turn.
using System;
using System.Collections.Generic;

namespace UiPath.Activities.Contracts.CodeAnalysis
{
    public abstract class ExpressionPreview
    {
        public abstract string Preview { get; set; }

        public abstract string IconBrushUri { get; set; }
    }

    public abstract class ExpressionPreviewProvider
    {
        public abstract ExpressionPreview GetPreviewFor(UiPathExpression expression);

        /// <summary>With the types of the variables in scope; without its own override, the same as the plain form.</summary>
        public virtual ExpressionPreview GetPreviewFor(UiPathExpression expression, IReadOnlyDictionary<string, Type> context) => GetPreviewFor(expression);
    }
}
