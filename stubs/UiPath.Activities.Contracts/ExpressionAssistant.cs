// Stand-in for the expression assistant contract of the activities contracts package (not served here):
// an activity package describes, per activity, which symbol the studio may offer in an expression and
// when. Written from the activity packages' callers only; the studio calls it.
using System;
using System.Collections.Generic;

namespace UiPath.Activities.Contracts.Services
{
    public abstract class BaseExpressionAssistant
    {
        public abstract string Category { get; }
        public abstract Type SymbolType { get; }
        public virtual string IconBrushUri { get; }
        public virtual string Caption { get; }
        public virtual string LinkPropertyName { get; }
        public virtual string LinkProperty2Name { get; }
        public virtual int ScopeDepth { get; }

        public abstract string GetSymbol(object context, Type type);

        public abstract bool CanOpen(object context, Type type);

        public abstract bool CanOpen(Dictionary<string, object> dictionaryContext);
    }
}
