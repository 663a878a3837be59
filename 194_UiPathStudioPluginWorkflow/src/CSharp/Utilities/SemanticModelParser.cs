using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Collects the .NET types that the code under a node uses (the types of its expressions and
    /// of the symbols it names), reading the nodes that a filter picks.
    /// </summary>
    internal sealed class SemanticModelParser
    {
        private readonly SyntaxNode _startNode;
        private readonly SemanticModel _model;
        private readonly HashSet<Type> _types = new HashSet<Type>();

        public SemanticModelParser(SyntaxNode startNode, SemanticModel model)
        {
            _startNode = startNode;
            _model = model;
        }

        public void Parse(Func<SyntaxNode, bool> nodeFilter)
        {
            foreach (var node in _startNode.DescendantNodesAndSelf().Where(nodeFilter))
            {
                foreach (var child in node.DescendantNodesAndSelf())
                {
                    Add(_model.GetTypeInfo(child).Type);
                    var symbol = _model.GetSymbolInfo(child).Symbol;
                    Add(symbol as ITypeSymbol ?? symbol?.ContainingType);
                }
            }
        }

        public IEnumerable<Type> GetAllTypes() => _types;

        private void Add(ISymbol symbol)
        {
            if (symbol == null || symbol is IErrorTypeSymbol)
            {
                return;
            }

            var type = SymbolToTypeHelper.GetType(symbol);
            if (type != null)
            {
                _types.Add(type);
            }
        }
    }
}
