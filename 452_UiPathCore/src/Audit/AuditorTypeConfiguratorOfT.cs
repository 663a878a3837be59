/*
 * Per-entity-type audit configuration that turns objects into maps from property name to string
 * value. IgnoreProperties and IncludeProperties record property names taken from expressions.
 * ParseObject and ParseList then read values through compiled delegates. They use only the
 * explicitly included properties when any exist; otherwise they use every property delegate of T
 * except the ignored names. ShouldIgnoreProperty applies its own version of these rules to a
 * single name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UiPath.Core.Audit.Interfaces;
using UiPath.Core.Helpers;

namespace UiPath.Core.Audit
{
    public class AuditorTypeConfigurator<T> : IAuditorTypeConfigurator, IAuditorTypeConfigurationBuilder<T> where T : class
    {
        private readonly Dictionary<string, Delegate> _includedPropertiesDelegates = new Dictionary<string, Delegate>();

        /// <summary>
        /// Built on first use from all properties of T, and only read when no properties have been
        /// included.
        /// </summary>
        private readonly Lazy<Dictionary<string, Delegate>> _entityTypePropertiesDelegates =
            new Lazy<Dictionary<string, Delegate>>(ExpressionHelpers.GetPropertyDelegates<T>);

        /// <summary>
        /// Audit bookkeeping fields are ignored by default, and names are only ever added, so this
        /// list is never empty.
        /// </summary>
        private readonly List<string> _ignoredProperties = new List<string>
        {
            "CreationTime",
            "CreatorUserId",
            "LastModificationTime",
            "LastModifierUserId",
            "DeletionTime",
            "DeleterUserId",
            "IsDeleted"
        };

        private readonly List<string> _includedProperties = new List<string>();
        
        public AuditorTypeConfigurator()
        {
            EntityType = typeof(T);
        }

        public Type EntityType { get; }

        public IAuditorTypeConfigurationBuilder<T> IgnoreProperties(params Expression<Func<T, object>>[] exps)
        {
            foreach (var e in exps)
            {
                var propertyName = ExpressionHelpers.GetPropertyName(e);

                if (!_ignoredProperties.Contains(propertyName)) _ignoredProperties.Add(propertyName);
            }

            return this;
        }

        public IAuditorTypeConfigurationBuilder<T> IncludeProperties(params Expression<Func<T, object>>[] exps)
        {
            foreach (var e in exps)
            {
                var propertyName = ExpressionHelpers.GetPropertyName(e);

                if (!_includedProperties.Contains(propertyName))
                {
                    _includedProperties.Add(propertyName);
                    // Only reached for names not yet included, so Add never meets a duplicate key.
                    _includedPropertiesDelegates.Add(propertyName, e.Compile());
                }
            }

            return this;
        }

        public Dictionary<string, string> ParseObject(object item)
        {
            var result = new Dictionary<string, string>();
            var compiledPropertiesDelegates = GetIncludedPropertiesDelegates();

            foreach (var propertyDelegate in compiledPropertiesDelegates)
            {
                // Keys come from the delegate collection, so each property appears once per
                // object.
                result.Add(propertyDelegate.Key, GetPropertyValueFromDelegate(item, propertyDelegate.Value));
            }

            return result;
        }

        public List<Dictionary<string, string>> ParseList(IEnumerable list)
        {
            var result = new List<Dictionary<string, string>>();
            var compiledPropertiesDelegates = GetIncludedPropertiesDelegates();

            foreach (var item in list)
            {
                var current = new Dictionary<string, string>();

                foreach (var propertyDelegate in compiledPropertiesDelegates)
                {
                    current.Add(propertyDelegate.Key, GetPropertyValueFromDelegate(item, propertyDelegate.Value));
                }

                result.Add(current);
            }

            return result;
        }

        public bool ShouldIgnoreProperty(string prop)
        {
            // Matching is by substring: CreationTimeUtc is ignored because it contains
            // CreationTime. This check runs before the include list, so an ignored match wins
            // here. A non-empty include list hides every name it does not list exactly.
            if (_ignoredProperties.Any(prop.Contains)) return true;
            if (!_includedProperties.Any()) return false;

            return !_includedProperties.Contains(prop);
        }

        private IReadOnlyCollection<KeyValuePair<string, Delegate>> GetIncludedPropertiesDelegates()
        {
            // Included properties take priority over ignored ones during parsing: once any exist,
            // the ignore list is not consulted.
            if (_includedPropertiesDelegates.Any())
                return _includedPropertiesDelegates;

            return _ignoredProperties.Any()
                ? _entityTypePropertiesDelegates.Value.Where(x => !_ignoredProperties.Contains(x.Key)).ToList()
                : _entityTypePropertiesDelegates.Value;
        }

        private static string GetPropertyValueFromDelegate(object obj, Delegate func)
        {
            // A null property value maps to null, not to an empty string.
            return ((Func<T, object>) func)(obj as T)?.ToString();
        }
    }
}
