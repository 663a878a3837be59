/*
 * Builds the design-time model for filtering a collection of T. On initialization it builds a
 * filter widget whose criteria come from T: a single "CurrentItem" criterion for simple types, or
 * one per distinct recursive filterable property otherwise. It then replays the stored conditions
 * into the widget and marks Filter and FilterAction as principal, visible properties. Widget edits
 * come back through ConvertToStringFilterSettings as CollectionFilterSettings. Any change to
 * Collection's value fires a rule that resets the filter to empty settings, discarding conditions
 * built for the previous collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using UiPath.Activities.System.Collections.Filters;
using UiPath.Activities.System.Properties;
using System.Activities.DesignViewModels;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace UiPath.Activities.System.Collections.ViewModels
{
    public class FilterCollectionViewModel<T> : DesignPropertiesViewModel
    {
        /// <summary>
        /// The same string names the rule in InitializeRules and the dependency in
        /// ManualRegisterDependencies, which is what links a Collection change to ClearFilters.
        /// </summary>
        private const string EnsureCorrectFilterTypesRuleName = "EnsureCorrectFilterTypes";

        #region Properties
        public DesignInArgument<ICollection<T>> Collection { get; set; }
        public DesignProperty<CollectionFilterSettings> Filter { get; set; }
        public DesignInArgument<FilterAction> FilterAction { get; set; }
        public DesignOutArgument<List<T>> Result { get; set; }
        #endregion

        public FilterCollectionViewModel(IDesignServices services) : base(services)
        {
        }

        /// <summary>
        /// The widget must be defined and populated before Build, so the built widget already shows
        /// the stored conditions.
        /// </summary>
        protected override ValueTask InitializeModelAsync()
        {
            var widgetBuilder = DefineFilter();
            PopulateFilter(widgetBuilder); // Populate the filter with initial data

            Filter.IsPrincipal = true;
            Filter.IsVisible = true;
            Filter.Widget = widgetBuilder.Build();

            FilterAction.IsPrincipal = true;
            FilterAction.IsVisible = true;

            // An unset action, meaning the enum's default value, is replaced with
            // KeepMatchingElementsOnly.
            if (FilterAction.Value == default)
            {
                FilterAction.Value = System.Collections.Filters.FilterAction.KeepMatchingElementsOnly;
            }

            return base.InitializeModelAsync();
        }

        protected override void InitializeRules()
        {
            Rule(EnsureCorrectFilterTypesRuleName, ClearFilters, false);
            base.InitializeRules();
        }

        private void ClearFilters()
        {
            Filter.Value = new CollectionFilterSettings();
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // Any change to Collection.Value runs the rule above, which empties Filter.
            RegisterDependency(Collection, nameof(Collection.Value), EnsureCorrectFilterTypesRuleName);
        }

        private GenericFilterWidgetBuilder<string> DefineFilter()
        {
            var stringBuilder = new GenericFilterWidgetBuilder<string>();

            // Defaults to And when no settings are stored. Each enum value is shown by looking up
            // its name in the resources, and its value is the name itself.
            stringBuilder.AddLogicalOperator(Filter.Value?.LogicalOperator ?? System.Collections.Filters.FilterLogicalOperator.And,
                s => Activities.System.Properties.UiPath_System_Activities.ResourceManager.GetString(s.ToString()),
                s => s.ToString(),
                Enum.GetValues<System.Collections.Filters.FilterLogicalOperator>().ToList());

            stringBuilder.SetCriteriaDataSourceBuilder(s => s.ToString(), s => s.ToString());

            // Picks between one criterion for the whole item and one criterion per filterable
            // property of T.
            if (typeof(T).IsSimpleType())
            {
                AddSimpleTypeCriteria(stringBuilder);
            }
            else
            {
                AddComplexTypeCriteria(stringBuilder);
            }

            // Convert the designed conditions to CollectionFilterSettings
            stringBuilder.AddConverter(ConvertToStringFilterSettings);
            return stringBuilder;
        }

        private static void AddComplexTypeCriteria(GenericFilterWidgetBuilder<string> builder)
        {
            // Deduplicates by RecursiveName, so when the same name comes back more than once only
            // its first occurrence becomes a criterion.
            var recursiveNames = new HashSet<string>();

            foreach (var criteria in typeof(T).GetFilterablePropertiesRecursive())
            {
                if (!recursiveNames.TryGetValue(criteria.RecursiveName, out var existingValue))
                {
                    recursiveNames.Add(criteria.RecursiveName);
                    var propertyBuilder = builder.AddCriteria(criteria.RecursiveName)
                                                 .WithOperators(s => s.Name, s => s.Id, criteria.SimpleType.GetOperators());
                    // AndArgument is generic, and its type argument is only known at runtime as
                    // criteria.SimpleType, so it is bound and invoked through reflection with no
                    // arguments.
                    propertyBuilder.GetType().GetMethod("AndArgument").MakeGenericMethod(criteria.SimpleType).Invoke(propertyBuilder, null);
                }
            }
        }

        private static void AddSimpleTypeCriteria(GenericFilterWidgetBuilder<string> builder)
        {
            builder.AddCriteria("CurrentItem")
                   .WithOperators(s => s.Name, s => s.Id, typeof(T).GetOperators())
                   .AndArgument<T>();
        }

        /// <summary>
        /// Re-adds each stored filter as a condition. A null Filter, Value or Filters list adds
        /// nothing.
        /// </summary>
        public virtual void PopulateFilter(GenericFilterWidgetBuilder<string> stringBuilder)
        {
            var filters = Filter?.Value?.Filters;

            foreach (var item in filters ?? Enumerable.Empty<Filter>())
            {
                stringBuilder.AddCondition(item.Criteria, item.Operator, item.ValueAsObject);
            }
        }

        /// <summary>
        /// Set as the widget's converter. It casts the designed logical operator and wraps each
        /// condition in a Filter&lt;X&gt;, where X is the first generic argument of the condition
        /// value's runtime type.
        /// </summary>
        public object ConvertToStringFilterSettings(DesignFilterBase df)
        {
            var collectionSettings = new CollectionFilterSettings
            {
                LogicalOperator = (System.Collections.Filters.FilterLogicalOperator)df.LogicalOperator,
                Filters = new List<Filter>()
            };

            foreach(var condition in df.Collection.Conditions)
            {
                // DesignFilterCondition.Value is object that does not include FilterType information, we use the .GenericTypeArguments hack to bypass this limitation
                // we know that the exprected type is Filter<FilterType> so we get the type from GenericTypeArguments
                var filterType = condition.Value?.GetType()?.GenericTypeArguments[0];

                // Conditions whose Value is null produce no type here and are left out of the
                // result without any error.
                if (filterType != null)
                {
                    var filter = (Filter)Activator.CreateInstance(typeof(Filter<>).MakeGenericType(filterType), condition.Criteria, condition.Operator, condition.Value);
                    collectionSettings.Filters.Add(filter);
                }
            }

            return collectionSettings;
        }
    }
}
