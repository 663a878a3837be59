/*
 * Holds one node of a tree of scopes: the expressions and arguments of that scope, arguments
 * coming from outside it, an optional parent link and the nested child scopes.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public class ExpressionsInScope
    {
        public string Id { get; }
        public ExpressionsInScope Parent { get; }
        public IList<ExpressionsInScope> ChildScopes { get; }
        public IList<IVariableModel> Arguments { get; }
        public IList<IExpressionModel> Expressions { get; }
        public IList<IVariableModel> OuterScopeArguments { get;}

        public ExpressionsInScope(IList<IExpressionModel> expressions, IList<IVariableModel> arguments, IList<IVariableModel> outerScopeArguments = null, string id = null, ExpressionsInScope parent = null, IList<ExpressionsInScope> childScopes = null)
        {
            Id = id;
            Parent = parent;
            Arguments = arguments;
            Expressions = expressions;
            // Only ChildScopes and OuterScopeArguments get empty lists on null; Expressions and
            // Arguments keep what is passed, null included. Setting Parent does not add this scope
            // to the parent's ChildScopes.
            ChildScopes = childScopes ?? new List<ExpressionsInScope>();
            OuterScopeArguments = outerScopeArguments ?? new List<IVariableModel>();
        }
    }
}
