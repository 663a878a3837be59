using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// The variables and arguments in scope at one place of a workflow being designed: the
    /// variables of the model item and of every item above it, then the arguments of the root
    /// activity builder. Without a model item nothing is in scope.
    /// </summary>
    internal sealed class ParserContext : LocationReferenceEnvironment
    {
        private readonly ModelItem _modelItem;
        private List<LocationReference> _locationReferences;

        public ParserContext()
        {
        }

        public ParserContext(ModelItem modelItem)
        {
            _modelItem = modelItem;
        }

        public override Activity Root => _modelItem?.Root?.GetCurrentValue() as Activity;

        public override IEnumerable<LocationReference> GetLocationReferences()
        {
            return _locationReferences ??= CollectLocationReferences();
        }

        public override bool IsVisible(LocationReference locationReference)
        {
            return GetLocationReferences().Contains(locationReference);
        }

        /// <summary>
        /// The nearest one of that name wins: an inner variable hides an outer one and the
        /// arguments.
        /// </summary>
        public override bool TryGetLocationReference(string name, out LocationReference result)
        {
            result = GetLocationReferences().FirstOrDefault(reference => string.Equals(reference.Name, name, StringComparison.Ordinal));
            return result != null;
        }

        private List<LocationReference> CollectLocationReferences()
        {
            var references = new List<LocationReference>();
            for (var item = _modelItem; item != null; item = item.Parent)
            {
                var variables = item.Properties?.Find("Variables")?.Collection;
                if (variables != null)
                {
                    references.AddRange(variables.Select(variable => variable.GetCurrentValue()).OfType<Variable>());
                }
            }

            if (_modelItem?.Root?.GetCurrentValue() is ActivityBuilder builder)
            {
                foreach (var property in builder.Properties)
                {
                    var type = property.Type;
                    if (type == null || string.IsNullOrEmpty(property.Name))
                    {
                        continue;
                    }

                    // An argument is read in expressions as a value of its argument type.
                    if (typeof(Argument).IsAssignableFrom(type) && type.IsGenericType)
                    {
                        type = type.GetGenericArguments()[0];
                    }

                    references.Add(Variable.Create(property.Name, type, VariableModifiers.None));
                }
            }

            return references;
        }
    }
}
