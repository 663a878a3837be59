/*
 * Collects one CriteriaBuilder per criterion and turns them into a DesignFilterBase. CreateModel
 * takes the enum type of the first non-empty criterion and requires a builder for every value of
 * that enum. It registers their settings in the enum's value order and leaves out builders for
 * other enum types. Nested groups are built with the same settings, so they offer the same
 * criteria.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public sealed class FilterWidgetBuilder : GenericFilterWidgetBuilder<Enum>
    {
        private readonly List<CriteriaBuilder> _list = new();

        internal override DesignFilterBase CreateModel()
        {
            var settings = new FilterSettings(CriteriaRepository, _criteriaDataSource);

            var first = _list.FirstOrDefault(cb => !cb.Criteria.IsEmpty)?.Criteria;

            Type criteriaType = null;

            if (first != null)
            {
                criteriaType = first.Value.GetType();
            }

            // Also reached when no non-empty criterion exists, since criteriaType is then still
            // null.
            if (criteriaType is not { IsEnum: true })
            {
                throw new ArgumentException($"{criteriaType} is not an Enum type");
            }

            foreach (var value in Enum.GetValues(criteriaType))
            {
                // If two builders cover the same value, only the first one added is used.
                var item = _list.FirstOrDefault(t => !t.Criteria.IsEmpty && t.Criteria.Value.Equals(value));

                if (item == null)
                {
                    throw new ArgumentException($"No criteria set for {value}");
                }

                settings.AddSettings(item);
            }

            var model = CreateDesignFilterBase(settings);

            foreach (var group in _groups)
            {
                // The criteria of this builder are not in the groups' clones, so the groups are
                // built with this filter's settings.
                model.Groups!.Add(group.CreateDesignFilterBase(settings));
            }

            return model;
        }

        public CriteriaBuilder AddCriteria<T>(T field)
            where T : struct, Enum
        {
            // Each AddCriteria call replaces the criteria data source, so the list shown comes
            // from the enum type, order and labels of the last call.
            _criteriaDataSource = EnumDataSourceBuilder<T>.Build(DataSourceEnumOrder.OrderByName, null);

            var filterCriteria = new CriteriaBuilder(this, field);
            _list.Add(filterCriteria);

            return filterCriteria;
        }

        public CriteriaBuilder AddCriteria<T>(T field, DataSourceEnumOrder order, Func<T, string> getLabel)
            where T : struct, Enum
        {
            _criteriaDataSource = EnumDataSourceBuilder<T>.Build(order, getLabel);

            var filterCriteria = new CriteriaBuilder(this, field);
            _list.Add(filterCriteria);

            return filterCriteria;
        }

        /// <summary>
        /// Stores the logical operator choices and their default value on the inherited fields,
        /// then returns this builder for chaining.
        /// </summary>
        public FilterWidgetBuilder AddLogicalOperator<T>(T defaultValue, DataSourceEnumOrder order = DataSourceEnumOrder.OrderByName, Func<T, string> getLabel = null)
            where T : struct, Enum
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException($"Expected enum type: {typeof(T)}");
            }

            _logicalOperator = EnumDataSourceBuilder<T>.Build(order, getLabel);
            _logicalOperatorDefaultValue = defaultValue;
            return this;
        }
    }
}
