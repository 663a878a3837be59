// Stand-in for the EF6 dynamic global filters library (not served here). A filter is declared on
// the model builder as a lambda over an entity interface (or class) and its parameters. Every
// query command tree that scans an entity set of a matching type gets the predicate, written with
// store parameters, so that EF's cached query plans stay right for every context; the values of
// those parameters (and whether the filter is off) are set per context and filled in when the
// command runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace EntityFramework.DynamicFilters
{
    public static class DynamicFilterExtensions
    {
        internal static readonly ConcurrentDictionary<string, DynamicFilterDefinition> Filters = new(StringComparer.Ordinal);

        private static readonly ConditionalWeakTable<DbContext, FilterState> States = new();

        private static int _interceptorsAdded;

        public static void Filter<TEntity>(this DbModelBuilder modelBuilder, string filterName,
            Expression<Func<TEntity, bool>> predicate)
            => AddFilter(filterName, predicate);

        public static void Filter<TEntity, T0>(this DbModelBuilder modelBuilder, string filterName,
            Expression<Func<TEntity, T0, bool>> predicate, Func<T0> value0)
            => AddFilter(filterName, predicate, () => value0());

        public static void Filter<TEntity, T0, T1>(this DbModelBuilder modelBuilder, string filterName,
            Expression<Func<TEntity, T0, T1, bool>> predicate, Func<T0> value0, Func<T1> value1)
            => AddFilter(filterName, predicate, () => value0(), () => value1());

        public static void EnableFilter(this DbContext context, string filterName)
            => GetState(context).Disabled[filterName] = false;

        public static void DisableFilter(this DbContext context, string filterName)
            => GetState(context).Disabled[filterName] = true;

        /// <summary>
        /// Disables every filter for the context, also those that a context model declares later.
        /// </summary>
        public static void DisableAllFilters(this DbContext context)
        {
            var state = GetState(context);
            state.Disabled.Clear();
            state.AllDisabled = true;
        }

        public static bool IsFilterEnabled(this DbContext context, string filterName)
        {
            var state = GetState(context);
            return state.Disabled.TryGetValue(filterName, out var disabled) ? !disabled : !state.AllDisabled;
        }

        /// <summary>
        /// Sets the value that the context's queries give the filter's parameter; until it is
        /// set, the default from the filter's declaration is used.
        /// </summary>
        public static void SetFilterGlobalParameterValue(this DbContext context, string filterName, string parameterName, object value)
            => GetState(context).Values[(filterName, parameterName)] = value;

        public static object GetFilterParameterValue(this DbContext context, string filterName, string parameterName)
        {
            if (GetState(context).Values.TryGetValue((filterName, parameterName), out var value))
            {
                return value;
            }

            return Filters.TryGetValue(filterName, out var filter)
                ? filter.DefaultValue(parameterName)
                : null;
        }

        private static FilterState GetState(DbContext context) => States.GetValue(context, _ => new FilterState());

        private static void AddFilter(string filterName, LambdaExpression predicate, params Func<object>[] defaults)
        {
            Filters[filterName] = new DynamicFilterDefinition(filterName, predicate, defaults);
            if (System.Threading.Interlocked.Exchange(ref _interceptorsAdded, 1) == 0)
            {
                System.Data.Entity.Infrastructure.Interception.DbInterception.Add(new DynamicFilterInterceptor());
            }
        }

        private sealed class FilterState
        {
            public ConcurrentDictionary<string, bool> Disabled { get; } = new(StringComparer.Ordinal);

            public bool AllDisabled { get; set; }

            public ConcurrentDictionary<(string, string), object> Values { get; } = new();
        }
    }

    /// <summary>
    /// A declared filter: its name, the predicate over the entity and the parameters, and the
    /// parameters' default values.
    /// </summary>
    public sealed class DynamicFilterDefinition
    {
        private readonly Func<object>[] _defaults;

        internal DynamicFilterDefinition(string filterName, LambdaExpression predicate, Func<object>[] defaults)
        {
            FilterName = filterName;
            Predicate = predicate;
            _defaults = defaults;
            EntityType = predicate.Parameters[0].Type;
        }

        public string FilterName { get; }

        public Type EntityType { get; }

        public LambdaExpression Predicate { get; }

        public IEnumerable<string> ParameterNames => Predicate.Parameters.Skip(1).Select(p => p.Name);

        internal object DefaultValue(string parameterName)
        {
            var index = Predicate.Parameters.Skip(1).Select(p => p.Name).ToList().IndexOf(parameterName);
            return index < 0 ? null : _defaults[index]();
        }

        internal Type ParameterType(string parameterName)
            => Predicate.Parameters.Skip(1).First(p => p.Name == parameterName).Type;

        internal static string StoreParameterName(string filterName, string parameterName)
            => $"DynamicFilterParam_{Sanitize(filterName)}_{Sanitize(parameterName)}";

        internal static string DisabledParameterName(string filterName)
            => $"DynamicFilterParam_{Sanitize(filterName)}_IsDisabled";

        private static string Sanitize(string name) => new string(name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
    }
}
