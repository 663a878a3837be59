/*
 * Decides which properties of an entity type go into audit data and turns entities into
 * dictionaries that map property names to values. The fluent builder methods adjust three things:
 * an ignore list seeded with audit bookkeeping fields, an optional include-only list with compiled
 * getters, and a list of formatters. The read methods then use these lists. When any property is
 * included, only included properties are read and the ignore list no longer affects parsing;
 * otherwise every public instance property that is not a navigation property is read, minus
 * ignored names. The non-generic helper builds a default configurator for a type known only at
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UiPath.Orchestrator.Core.Helpers;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public class AuditorTypeConfigurator<T> : IAuditorTypeConfigurator, IAuditorTypeConfigurationBuilder<T> where T : class
    {
        private const string RowVersion = "RowVersion";

        /// <summary>
        /// Compiled getters for IncludeProperties entries, keyed by property name; when this map is
        /// not empty, it alone decides what ParseObject and ParseList read.
        /// </summary>
        private readonly Dictionary<string, Delegate> _includedPropertiesDelegates = new Dictionary<string, Delegate>();
        /// <summary>
        /// Built on first use, once per configurator instance, by reflecting over the entity's
        /// public instance properties.
        /// </summary>
        private readonly Lazy<Dictionary<string, Delegate>> _entityTypePropertiesDelegates = new Lazy<Dictionary<string, Delegate>>(GetEntityProperties);

        private readonly List<string> _ignoredProperties = new List<string>
        {
            "CreationTime", "CreatorUserId", "LastModificationTime",
            "LastModifierUserId", "DeletionTime", "DeleterUserId", "IsDeleted", RowVersion
        };
        private readonly List<string> _includedProperties = new List<string>();
        private readonly List<Action<T, Dictionary<string, object>>> _formatters = new List<Action<T, Dictionary<string, object>>>();

        public AuditorTypeConfigurator()
        {
            EntityType = typeof(T);
        }

        public Type EntityType { get; }

        public IAuditorTypeConfigurationBuilder<T> IgnoreProperties(params Expression<Func<T, object>>[] exps)
        {
            foreach (var e in exps)
            {
                var prop = ExpressionHelpers.GetPropertyName(e);
                if (!_ignoredProperties.Contains(prop))
                {
                    _ignoredProperties.Add(prop);
                }
            }

            return this;
        }

        public IAuditorTypeConfigurationBuilder<T> IncludeIgnoredProperties(params Expression<Func<T, object>>[] exps)
        {
            foreach (var e in exps)
            {
                var prop = ExpressionHelpers.GetPropertyName(e);
                // Lets a type audit a field that is ignored by default, such as RowVersion, by
                // removing it from the ignore list.
                if (_ignoredProperties.Contains(prop))
                {
                    _ignoredProperties.Remove(prop);
                }
            }

            return this;
        }

        public IAuditorTypeConfigurationBuilder<T> IncludeProperties(params Expression<Func<T, object>>[] exps)
        {
            foreach (var e in exps)
            {
                var prop = ExpressionHelpers.GetPropertyName(e);

                if (!_includedProperties.Contains(prop))
                {
                    _includedProperties.Add(prop);
                    _includedPropertiesDelegates.Add(prop, e.Compile());
                }
            }

            return this;
        }

        public IAuditorTypeConfigurationBuilder<T> AddFormatters(params Action<T, Dictionary<string, object>>[] formatters)
        {
            _formatters.AddRange(formatters);
            return this;
        }

        public Dictionary<string, object> ParseObject(object item)
        {
            var dictionary = new Dictionary<string, object>();

            foreach (var (key, value) in GetIncludedPropertiesDelegates())
            {
                dictionary.Add(key, GetPropertyValueFromDelegate(item, value));
            }

            return dictionary;
        }

        public List<Dictionary<string, object>> ParseList(System.Collections.IEnumerable list)
        {
            var parsedList = new List<Dictionary<string, object>>();
            // Resolved once and reused for every item of the list.
            var props = GetIncludedPropertiesDelegates();

            foreach (var item in list)
            {
                var dictionary = new Dictionary<string, object>();
                foreach (var (key, value) in props)
                {
                    dictionary.Add(key, GetPropertyValueFromDelegate(item, value));
                }

                parsedList.Add(dictionary);
            }

            return parsedList;
        }

        /// <summary>
        /// Ignored names match as substrings of prop, so a property named ParentRowVersion is
        /// ignored because it contains RowVersion, while parsing filters by exact name instead. A
        /// prop that passes this check is still ignored when an include-only list exists and does
        /// not contain it.
        /// </summary>
        public bool ShouldIgnoreProperty(string prop)
        {
            // not added in included-only properties
            if (_ignoredProperties.Any(prop.Contains))
            {
                return true;
            }

            // added in included-only properties, but not to be included
            return _includedProperties.Any() && !_includedProperties.Contains(prop);
        }

        public void ApplyFormatters(object entity, Dictionary<string, object> values)
        {
            foreach (var f in _formatters)
            {
                // The type check runs inside the loop, so with no formatters any object passes,
                // but with at least one formatter an entity that is not a T throws
                // NotSupportedException.
                if (!(entity is T tEntity))
                {
                    throw new NotSupportedException();
                }

                f.Invoke(tEntity, values);
            }
        }

        private static object GetPropertyValueFromDelegate(object obj, Delegate func)
        {
            // An item that is not a T reaches the getter as null.
            return ((Func<T, object>)func)(obj as T);
        }

        private static Dictionary<string, Delegate> GetEntityProperties()
        {
            // create a lambda parameter typed as our entity type
            var typeT = typeof(T);
            var parameter = Expression.Parameter(typeT);

            // Determine the entity properties to add
            return typeT
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => !ExpressionHelpers.IsNavigationProperty(p))
                .ToDictionary(p => p.Name, p => ExpressionHelpers.GetPropertyDelegate<T>(p, parameter));
        }

        private IReadOnlyCollection<KeyValuePair<string, Delegate>> GetIncludedPropertiesDelegates()
        {
            if (_includedPropertiesDelegates.Any())
            {
                return _includedPropertiesDelegates;
            }

            // With no includes and an empty ignore list, the full cached map is returned;
            // otherwise a filtered copy is built on each call.
            return _ignoredProperties.Any()
                ? (IReadOnlyCollection<KeyValuePair<string, Delegate>>)_entityTypePropertiesDelegates.Value.Where(x => !_ignoredProperties.Contains(x.Key)).ToList()
                : _entityTypePropertiesDelegates.Value;
        }
    }

    internal static class AuditorTypeConfigurator
    {
        internal static IAuditorTypeConfigurator Default(Type type)
        {
            // Used for types with no explicit registration, so they get the default ignore list
            // and all their properties that are not navigation properties.
            return Activator.CreateInstance(typeof(AuditorTypeConfigurator<>).MakeGenericType(type)) as IAuditorTypeConfigurator;
        }
    }
}
