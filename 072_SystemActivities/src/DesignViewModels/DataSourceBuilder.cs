/*
 * Builds a DataSourceConfig<T> step by step through a chain of calls and turns it into a
 * DataSource<T>. The returned interface types steer callers through the steps in order: an id
 * function first, then a label function, then optional settings in any order before Build. Each
 * setter replaces the held config with a modified copy made by a record with-expression.
 * SetNullValue is the exception and writes to the current config directly. Optional functions get
 * defaults in the constructor, so a source given only an id and a label still returns empty
 * strings for tooltip, description and category.
 */
using System.Activities.Expressions;
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Implements the main part of the fluent API for configuring a data source. The internal properties are
    /// loosely type to allow for different types of properties ie. multiple-choice and input/output properties.
    ///
    /// Adding an property that affects the behavior of the data source in addition to the ID should be done in two
    /// steps:
    ///     1. (optional) add a default value in the static constructor - this will make it optional by default
    ///     2. add a convenience method for the configuration, eg. <see cref="WithOptions"/>> that validates agains null (if needed) and stores the value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataSourceBuilder<T> : IDataSourceRequiresId<T>, IDataSourceRequiresLabel<T>, IDataSourceConfigured<T>, IInternalDataSourceConfigured<T>
    {
        /// <summary>
        /// The constructor replaces this with a copy holding the defaults, and each later setter
        /// replaces it again with a newer copy.
        /// </summary>
        private DataSourceConfig<T> _config = new();

        private DataSourceBuilder()
        {
            // These defaults give every optional function a callable value. IconFunction returns
            // null rather than an empty string, and Data starts as an empty array.
            _config = _config with
            {
                TooltipFunction = EmptyFunc,
                DescriptionFunction = EmptyFunc,
                IconFunction = NullFunc,
                CategoryFunction = EmptyFunc,
                Data = Array.Empty<T>()
            };
        }
        
        private static readonly Func<T, string> EmptyFunc = static _ => string.Empty;
        
        private static readonly Func<T, string> NullFunc = static _ => null;

        /// <summary>
        /// This is the entry point used by ConfigureDataSource, and its return type asks for the id
        /// first.
        /// </summary>
        internal static IDataSourceRequiresId<T> Configure()
        {
            return new DataSourceBuilder<T>();
        }

        /// <summary>
        /// This creates a fresh builder instead of configuring an existing one. The new instance
        /// gets the same constructor defaults and then the id function.
        /// </summary>
        public static IDataSourceRequiresLabel<T> WithId(Func<T, string> idFunction)
        {
            if (idFunction == null)
            {
                throw new ArgumentNullException(nameof(idFunction));
            }

            var builder = new DataSourceBuilder<T>();
            builder._config = builder._config with { IdFunction = idFunction };
            return builder;
        }

        /// <summary>
        /// This delegates to the static WithId, so the caller gets back a new builder and not this
        /// instance.
        /// </summary>
        IDataSourceRequiresLabel<T> IDataSourceRequiresId<T>.WithId(Func<T, string> idFunction)
        {
            return WithId(idFunction);
        }

        IDataSourceConfigured<T> IDataSourceRequiresLabel<T>.WithLabel(Func<T, string> labelFunction)
        {
            // The throw expression runs before _config is reassigned, so a null argument leaves
            // the previous config unchanged. The same pattern is used by the setters below.
            _config = _config with { LabelFunction = labelFunction ?? throw new ArgumentNullException(nameof(labelFunction)) };
            return this;
        }

        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithTooltip(Func<T, string> tooltipFunction)
        {
            _config = _config with { TooltipFunction = tooltipFunction ?? throw new ArgumentNullException(nameof(tooltipFunction)) };
            return this;
        }

        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithDescription(Func<T, string> descriptionFunction)
        {
            _config = _config with { DescriptionFunction = descriptionFunction ?? throw new ArgumentNullException(nameof(descriptionFunction)) };
            return this;
        }

        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithIcon(Func<T, string> iconFunction)
        {
            _config = _config with { IconFunction = iconFunction ?? throw new ArgumentNullException(nameof(iconFunction)) };
            return this;
        }

        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithCategory(Func<T, string> categoryFunction)
        {
            _config = _config with { CategoryFunction = categoryFunction ?? throw new ArgumentNullException(nameof(categoryFunction)) };
            return this;
        }

        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithOrderBy(IComparer<T> comparer)
        {
            _config = _config with { Comparer = comparer ?? throw new ArgumentNullException(nameof(comparer)) };
            return this;
        }

        /// <summary>
        /// The delegate is wrapped in DataSourceBuilderComparer, so Comparer holds an
        /// IComparer&lt;T&gt; whichever overload was used.
        /// </summary>
        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithOrderBy(Func<T, T, int> comparerFunc)
        {
            if (comparerFunc == null)
            {
                throw new ArgumentNullException(nameof(comparerFunc));
            }

            _config = _config with { Comparer = new DataSourceBuilderComparer<T>(comparerFunc) };
            return this;
        }

        /// <summary>
        /// Both converters cast the weakly typed object to T or TR. A value of another type
        /// therefore fails when the converter is invoked, not here.
        /// </summary>
        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithSingleItemConverter<TR>(Func<T, TR> itemToValue, Func<TR, T> valueToItem)
        {
            if (itemToValue == null)
            {
                throw new ArgumentNullException(nameof(itemToValue));
            }
            _config = _config with { ItemToPropertyValueConverter = o => itemToValue((T)o) };

            if (valueToItem == null)
            {
                throw new ArgumentNullException(nameof(valueToItem));
            }

            _config = _config with { PropertyValueToItemConverter = o => valueToItem((TR)o) };
            return this;
        }

        /// <summary>
        /// Stores additional options for this data source that will be used to decide the end behavior.
        /// </summary>
        /// <param name="options">All the additional options that are needed.</param>
        /// <returns></returns>
        public IDataSourceConfigured<T> WithOptions(DataSourceOptions options)
        {
            // Unlike the other setters, this one accepts null and stores it as given.
            _config = _config with { Options = options };
            return this;
        }

        /// <summary>
        /// Setting both functions is what makes IsMultipleChoice true, because that property needs
        /// CombineFunction and SplitFunction to both be non-null.
        /// </summary>
        IDataSourceConfigured<T> IDataSourceConfigured<T>.WithMultipleSelection<TR>(Func<IReadOnlyList<T>, TR> selectionToValue, Func<TR, IReadOnlyList<T>> valueToSelection)
        {
            if (selectionToValue == null)
            {
                throw new ArgumentNullException(nameof(selectionToValue));
            }

            _config = _config with { CombineFunction = (IReadOnlyList<T> o) => selectionToValue(o) };

            if (valueToSelection == null)
            {
                throw new ArgumentNullException(nameof(valueToSelection));
            }
            _config = _config with { SplitFunction = o => valueToSelection((TR)o) };
            return this;
        }

        public IDataSourceConfigured<T> WithData(IReadOnlyList<T> data)
        {
            // Null data falls back to an empty array, so Data is not null after this call.
            _config = _config with { Data = data ?? Array.Empty<T>() };
            return this;
        }

        DataSource<T> IDataSourceConfigured<T>.Build()
        {
            return new DataSource<T>(_config);
        }

        public IDataSourceConfig GetCurrentConfig()
        {
            return _config;
        }

        void IInternalDataSourceConfigured<T>.SetNullValue(T nullValue)
        {
            // This assigns through the settable NullValue property of the current config instead
            // of creating a copy.
            _config.NullValue = nullValue;
        }
    }

    /// <summary>
    /// This adapts a Func&lt;T, T, int&gt; to IComparer&lt;T&gt;. Ordering follows the sign the
    /// delegate returns.
    /// </summary>
    internal class DataSourceBuilderComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _compareFunc;

        public DataSourceBuilderComparer(Func<T, T, int> compareFunc)
        {
            _compareFunc = compareFunc ?? throw new ArgumentNullException(nameof(compareFunc));
        }

        public int Compare(T x, T y)
        {
            return _compareFunc(x, y);
        }
    }
}
