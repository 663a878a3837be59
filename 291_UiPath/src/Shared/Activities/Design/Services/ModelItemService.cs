/*
 * Answers design-time questions about the workflow designer's ModelItem tree. These cover literal
 * values and expression text of argument items, property attributes found by name even inside
 * expandable objects, enclosing items of a given type, variables and arguments resolved through
 * enclosing scopes, and matching items that precede a reference item. The class holds no state.
 * Many public helpers report a missing item or value as null or false, and the private walk in
 * FindBefore and GetChildren drives GetClosestBefore and GetAllBefore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Extensions;

namespace UiPath.Shared.Activities.Design.Services
{
    public class ModelItemService
    {
        /// <summary>
        /// Finds the property by name, including properties nested under expandable sub-objects,
        /// and returns its attribute entry for type T. A null name, a null item or an unknown
        /// property gives null.
        /// </summary>
        public T GetArgumentAttribute<T>(ModelItem modelItem, string argumentName)
            where T : class
        {
            if (argumentName == null)
            {
                return null;
            }

            if (modelItem == null)
            {
                return null;
            }

            var property = GetPropertyByName(modelItem, argumentName);

            if (property == null)
            {
                return null;
            }

            return property.Attributes[typeof(T)] as T;
        }

        /// <summary>
        /// Only a Literal&lt;T&gt; of exactly T inside the Expression property yields a value. A
        /// text expression or a literal of another type gives null.
        /// </summary>
        public T? GetLiteralValue<T>(ModelItem modelItem)
            where T : struct
        {
            if (modelItem?.Properties["Expression"]?.Value?.GetCurrentValue() is Literal<T> literal)
            {
                return literal.Value;
            }
            return null;
        }

        /// <summary>
        /// Unlike the struct-only overload, this one also handles reference types. The boolean
        /// separates "no literal" from "a literal holding default(T)".
        /// </summary>
        public bool TryGetLiteralValue<T>(ModelItem modelItem, out T value)
        {
            value = default(T);

            if (modelItem?.Properties["Expression"]?.Value?.GetCurrentValue() is Literal<T> literal)
            {
                value = literal.Value;
                return true;
            }
            return false;
        }

        public object GetLiteralValue(ModelItem modelItem)
        {
            if (modelItem == null)
            {
                return null;
            }

            // Reads the Value property of whatever item the Expression holds, so any expression
            // type that has a Value property answers; other expressions give null.
            return modelItem.Properties["Expression"]?.Value?.Properties["Value"]?.ComputedValue;
        }

        public string GetExpressionText(ModelItem modelItem)
        {
            // Gives the ExpressionText of the expression as a string, or null when the Expression
            // is absent or has no such property.
            return modelItem?.Properties["Expression"]?.Value?.Properties[nameof(ITextExpression.ExpressionText)]?.ComputedValue as string;
        }

        public Type GetGenericArgumentType(ModelProperty property)
        {
            var genericArguments = property?.PropertyType?.GetGenericArguments();

            // InArgument<string> gives string. Non-generic types and types with several arguments,
            // such as Dictionary<string, int>, give null.
            return genericArguments != null && genericArguments.Length == 1 ? genericArguments[0] : null;
        }

        /// <summary>
        /// The comma-separated path names properties from the owner down to the target, and every
        /// segment except the last is followed. So Body,Handler,Action returns owner.Body.Handler,
        /// the item that holds Action. A blank path returns the owner, and a missing step gives
        /// null.
        /// </summary>
        public ModelItem GetParentModelItem(ModelItem ownerActivity, string propertyHierarchyPath)
        {
            if (string.IsNullOrWhiteSpace(propertyHierarchyPath))
            {
                return ownerActivity;
            }

            ModelItem itemOfInterest = ownerActivity;
            var propertyHierarchy = propertyHierarchyPath.Split(',');
            foreach (var parentPropertyName in propertyHierarchy.Take(propertyHierarchy.Length - 1))
            {
                itemOfInterest = itemOfInterest?.Properties[parentPropertyName]?.Value;
            }

            return itemOfInterest;
        }

        public T GetParentActivity<T>(ModelItem modelItem)
            where T : Activity
        {
            var parentActivityModelItem = GetParentActivityModelItem<T>(modelItem);
            return parentActivityModelItem?.GetCurrentValue() as T;
        }

        /// <summary>
        /// Checks the primary Parent first, then every item in Parents. The match is on the exact
        /// item type, so a subclass of T is not found.
        /// </summary>
        private ModelItem GetDirectParentOfType<T>(ModelItem child)
        {
            if (child == null)
            {
                return null;
            }

            if (child.Parent?.ItemType == typeof(T))
            {
                return child.Parent;
            }
            else
            {
                foreach (var parent in child.Parents)
                {
                    if (parent.ItemType == typeof(T))
                    {
                        return parent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs the Parent chain and, at each level, asks GetDirectParentOfType for a parent of
        /// exactly type T. The starting item is never returned itself, and null comes back when the
        /// chain ends without a match.
        /// </summary>
        public ModelItem GetParentActivityModelItem<T>(ModelItem modelItem)
            where T : Activity
        {
            while (modelItem != null)
            {
                var directParentOfType = GetDirectParentOfType<T>(modelItem);
                if (directParentOfType != null)
                {
                    modelItem = directParentOfType;
                    break;
                }

                modelItem = modelItem.Parent;
            }

            return modelItem;
        }

        /// <summary>
        /// Unlike GetParentActivityModelItem, this tests the starting item too. It climbs until an
        /// item has a property of that name whose declared type is exactly T; items lacking the
        /// property are passed over, and running off the root gives null.
        /// </summary>
        public ModelItem GetParentActivityContainingProperty<T>(string propertyName, ModelItem modelItem)
        {

            while (modelItem != null && modelItem.Properties[propertyName]?.PropertyType != typeof(T))
            {
                modelItem = modelItem.Parent;
            }

            return modelItem;
        }

        /// <summary>
        /// Example: the root has children [varA, seq], and seq has children [varB, ref]. If both
        /// vars match, the walk yields [varA, varB], and varB, the innermost preceding match, is
        /// returned.
        /// </summary>
        public ModelItem GetClosestBefore(ModelItem root, Func<ModelItem, bool> matchingFunc, ModelItem refModelItem)
        {
            // FindBefore should return ordered results from farest to closest to the starting item.
            return FindBefore(root, matchingFunc, (m) => (m == refModelItem)).LastOrDefault();
        }

        /// <summary>
        /// Reversed so the innermost match comes first; ToArray runs the walk once.
        /// </summary>
        public IEnumerable<ModelItem> GetAllBefore(ModelItem root, Func<ModelItem, bool> matchingFunc, ModelItem refModelItem)
        {
            // FindBefore should return ordered results from farest to closest to the starting item.
            // Ordered Results We'll have to reverse them.
            return FindBefore(root, matchingFunc, (m) => (m == refModelItem)).Reverse().ToArray();
        }

        /// <summary>
        /// Searches every Collection&lt;Variable&gt; property on this item, then repeats on each
        /// ancestor through Parent, so the nearest enclosing scope wins. Names are compared exactly
        /// and case-sensitively. An invalid name returns false at once, and modelItem must not be
        /// null.
        /// </summary>
        public bool TryGetVariable(ModelItem modelItem, string variableName, out Variable value)
        {
            value = null;
            if (!IsValidVariableName(variableName))
            {
                return false;
            }

            var variableCollections = modelItem.Properties
                                                .Where(p => p.IsCollection && p.PropertyType == typeof(Collection<Variable>))
                                                .Select(p => p.ComputedValue as Collection<Variable>)
                                                .Where(c => c != null);

            foreach (var collection in variableCollections)
            {
                var refvalue = collection.FirstOrDefault(v => v.Name == variableName);
                if (refvalue != null)
                {
                    value = refvalue;
                    return true;
                }
            }

            ModelItem parentItem = modelItem.Parent;
            if (parentItem == null)
            {
                return false;
            }
            else
            {
                return TryGetVariable(parentItem, variableName, out value);
            }
        }

        /// <summary>
        /// Same scope-climbing search as TryGetVariable, but over properties typed
        /// KeyedCollection&lt;string, DynamicActivityProperty&gt;, such as the argument list of an
        /// ActivityBuilder.
        /// </summary>
        public bool TryGetArgument(ModelItem modelItem, string argumentName, out DynamicActivityProperty value)
        {
            value = null;

            if (!IsValidVariableName(argumentName))
            {
                return false;
            }

            var argumentCollections = modelItem.Properties
                                                .Where(p => p.IsCollection && p.PropertyType == typeof(KeyedCollection<string, DynamicActivityProperty>))
                                                .Select(p => p.ComputedValue as KeyedCollection<string, DynamicActivityProperty>)
                                                .Where(c => c != null);

            foreach (var collection in argumentCollections)
            {
                var refvalue = collection.FirstOrDefault(a => a.Name == argumentName);
                if (refvalue != null)
                {
                    value = refvalue;
                    return true;
                }
            }

            ModelItem parentItem = modelItem.Parent;
            if (parentItem == null)
            {
                return false;
            }
            else
            {
                return TryGetArgument(parentItem, argumentName, out value);
            }
        }

        /// <summary>
        /// Returns true whenever the variable exists, even if its default cannot be evaluated;
        /// value then stays default(T).
        /// </summary>
        private bool TryGetDefaultVariableValue<T>(ModelItem modelItem, string variableName, out T value)
        {
            if (TryGetVariable(modelItem, variableName, out Variable variable))
            {
                variable.TryGetDefaultValueWithType<T>(out value);
                return true;
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// The trimmed name must be non-blank, must not start with a digit, and may hold only
        /// letters, digits and underscores. For example, _total1 passes, while 1st and a-b fail.
        /// </summary>
        private static bool IsValidVariableName(string name)
        {
            var _name = name?.Trim();
            if (string.IsNullOrWhiteSpace(_name))
            {
                return false;
            }

            if (char.IsDigit(_name[0]))
            {
                return false;
            }

            foreach (var ch in _name)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '_'))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Lists the items one step below in the model tree. Items holding a Type are leaves.
        /// Collections add their non-null elements, and dictionaries add their keys and values.
        /// Each property adds its non-null value unless its type is a value type or a Type. For
        /// dictionaries, the ItemsCollection property is left out, since its pairs were already
        /// added.
        /// </summary>
        private static List<ModelItem> GetChildren(ModelItem modelItem)
        {
            var ret = new List<ModelItem>();

            if (typeof(Type).IsAssignableFrom(modelItem.ItemType))
            {
                return ret;
            }

            if (modelItem is ModelItemCollection mc)
            {
                ret.AddRange(mc.Where(m => m != null));
            }

            var md = modelItem as ModelItemDictionary;
            if (md != null)
            {
                foreach (var pair in md)
                {
                    var key = pair.Key;
                    if (key != null)
                    {
                        ret.Add(key);
                    }

                    var value = pair.Value;
                    if (value != null)
                    {
                        ret.Add(value);
                    }
                }
            }

            foreach (var property in modelItem.Properties)
            {
                if (md == null || !string.Equals(property.Name, "ItemsCollection"))
                {
                    if (!typeof(Type).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsValueType && property.Value != null)
                    {
                        ret.Add(property.Value);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// One visited set spans the whole walk, so an item reachable through several properties is
        /// explored only once, at its first occurrence.
        /// </summary>
        private static IEnumerable<ModelItem> FindBefore(ModelItem startingItem, Func<ModelItem, bool> matcher, Func<ModelItem, bool> before)
        {
            var ret = new List<ModelItem>();
            var visited = new HashSet<ModelItem>();

            FindBeforeInternal(startingItem, matcher, before, visited, ret);
            return ret;
        }

        /// <summary>
        /// Returns true as soon as toFind matches a child, and that child is never added to the
        /// results.
        /// </summary>
        private static bool FindBeforeInternal(ModelItem startingItem, Func<ModelItem, bool> matcher, Func<ModelItem, bool> toFind, ISet<ModelItem> visited, List<ModelItem> matchingItems)
        {
            visited.Add(startingItem);

            var children = GetChildren(startingItem);
            foreach (var child in children)
            {
                if (!visited.Contains(child))
                {
                    if (toFind(child))
                    {
                        return true;
                    }
                    if (matcher(child))
                    {
                        matchingItems.Add(child);
                    }

                    // Matches below this child are kept only if the reference item turns up inside
                    // it; otherwise this list is dropped. The result therefore holds the matching
                    // children of each level on the path to the reference, plus the root's direct
                    // matches even when the reference is never found.
                    var localMatchingItems = new List<ModelItem>();
                    if (FindBeforeInternal(child, matcher, toFind, visited, localMatchingItems))
                    {
                        matchingItems.AddRange(localMatchingItems);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Breadth-first search by exact, case-sensitive name, so a shallower match wins over a
        /// nested one. A property is opened only when it has a value and a TypeConverter attribute
        /// whose type resolves and is ExpandableObjectConverter, one of its base classes, or a
        /// subclass of it. modelItem must not be null.
        /// </summary>
        public ModelProperty GetPropertyByName(ModelItem modelItem, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            var properties = new Queue<ModelProperty>();
            foreach (var prop in modelItem.Properties)
            {
                properties.Enqueue(prop);
            }

            while (properties.Count != 0)
            {
                var property = properties.Dequeue();

                if (property.Name.Equals(propertyName))
                {
                    return property;
                }

                var converter = property.Attributes.OfType<TypeConverterAttribute>().FirstOrDefault();

                if (converter == null)
                {
                    continue;
                }

                var converterType = Type.GetType(converter.ConverterTypeName);

                if (property.Value == null || converterType == null)
                {
                    continue;
                }

                if (converterType.IsAssignableFrom(typeof(ExpandableObjectConverter))
                    || converterType.IsSubclassOf(typeof(ExpandableObjectConverter)))
                {
                    foreach (var prop in property.Value.Properties)
                    {
                        properties.Enqueue(prop);
                    }
                }

            }
            return null;
        }

    }
}
