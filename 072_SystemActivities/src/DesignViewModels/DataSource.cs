/*
 * Presents a typed list as selectable designer items. Configuration delegates map each value to an
 * id, label, category, tooltip, description and icon, and an optional converter turns chosen
 * values into property values. The projected Items are built lazily and sorted by the configured
 * comparer. They are rebuilt only when Data is replaced, which also raises PropertyChanged. Id
 * lookups, label searches and selection queries read the raw Data rather than Items. Equality and
 * hashing compare the projected Items sequences.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.ComponentModel;

namespace System.Activities.DesignViewModels;

public class DataSource<T> : IDataSource, INotifyPropertyChanged
{
    private readonly DataSourceConfig<T> _config;
    private readonly object _dataLock = new();
    /// <summary>
    /// The Data setter replaces this with a fresh Lazy, so the next read of Items projects the new
    /// data again.
    /// </summary>
    private Lazy<IReadOnlyList<DataSourceItem>> _lazyData;
    private IReadOnlyList<T> _data;

    internal DataSource(DataSourceConfig<T> config)
    {
        _config = config;
        // A null list in the config becomes an empty array, so projection and lookups never
        // enumerate null.
        _data = _config.Data ?? Array.Empty<T>();

        _lazyData = new Lazy<IReadOnlyList<DataSourceItem>>(DataSourceItemsFactory);
    }

    private IReadOnlyList<DataSourceItem> DataSourceItemsFactory()
    {
        IEnumerable<T> items = Data;

        if (_config.Comparer is not null)
        {
            // Sorting happens only in the projected Items; Data keeps the caller's order, so
            // FindByIds and non-empty Search results are unsorted.
            items = items.OrderBy(x => x, _config.Comparer);
        }

        return items
            .Select(ConvertItem)
            .ToArray();
    }

    private DataSourceItem ConvertItem(T source)
    {
        return new DataSourceItem
        {
            Id = _config.IdFunction(source),
            Label = _config.LabelFunction(source),
            Category = _config.CategoryFunction(source),
            Value = source,
            Tooltip = _config.TooltipFunction(source),
            Description = _config.DescriptionFunction(source),
            IconName = _config.IconFunction(source)
        };
    }

    public IReadOnlyList<DataSourceItem> Items => _lazyData.Value;
    bool IDataSource.IsMultipleChoice => _config.IsMultipleChoice;

    public DataSourceOptions Options => _config.Options;

    private object RunItemConverter(object item)
    {
        // Null items skip the converter and stay null. With no converter configured, the raw value
        // is returned unchanged.
        return _config.ItemToPropertyValueConverter is not null && item is not null
            ? _config.ItemToPropertyValueConverter(item)
            : item;
    }

    private object RunItemsConverter(object items)
    {
        // Each element is converted on its own into an untyped ArrayList, whatever T is.
        var result = new System.Collections.ArrayList();
        foreach (var item in (System.Collections.IEnumerable)items)
        {
            result.Add(RunItemConverter(item));
        }
        return result;
    }

    object IDataSource.FindSingleSelection(string id)
    {
        // A null id returns default(T) boxed, which is null for reference types but 0 for int, for
        // example.
        if (id is null) return default(T);

        foreach (var source in Data)
        {
            // Ids are compared with ordinal string equality, and the first match in Data order
            // wins.
            if (_config.IdFunction(source) == id)
            {
                var result = RunItemConverter(source);
                // When an item with an empty id converts to null, the configured NullValue is
                // converted and returned instead.
                if (result is null && string.IsNullOrEmpty(id) && _config.NullValue is not null)
                {
                    return RunItemConverter(_config.NullValue);
                }
                return result;
            }
        }

        return null;
    }

    object IDataSource.FindMultipleSelection(IReadOnlyList<string> ids)
    {
        // A null or empty id list returns null.
        if (ids is not { Count: > 0 }) return null;

        if (_config.IsMultipleChoice)
        {
            // Matches keep Data order, not the order of ids. CombineFunction merges them into one
            // value before conversion.
            var result = Data.Where(x => ids.Contains(_config.IdFunction(x))).ToArray();
            return RunItemConverter(_config.CombineFunction(result));
        }

        // Single-choice sources accept exactly one id. For example, ["a"] is looked up, while
        // ["a","b"] throws.
        if (ids.Count != 1) throw new ArgumentException($"{nameof(DataSource<T>)} does not support multiselection", nameof(ids));

        return ((IDataSource)this).FindSingleSelection(ids[0]);
    }

    public IReadOnlyList<DataSourceItem> CurrentSelection(object propertyValue)
    {
        // A null property value gives null rather than an empty list. Items come from
        // ParsePropertyValue, not from Data.
        return propertyValue is not null
            ? _config.ParsePropertyValue(propertyValue).Select(ConvertItem).ToArray()
            : null;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [JsonIgnore]
    public IReadOnlyList<T> Data
    {
        get => _data;
        set
        {
            // Assigning the same list instance neither rebuilds Items nor raises PropertyChanged.
            if (Object.Equals(_data, value)) return;

            lock (_dataLock)
            {
                _data = value;
                _lazyData = new Lazy<IReadOnlyList<DataSourceItem>>(DataSourceItemsFactory);
            }

            OnPropertyChanged(nameof(Data));
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    public object Search(string text)
    {
        // An empty search returns all raw items in sorted order; otherwise it is a case-insensitive
        // label match on raw data.
        System.Collections.IEnumerable list = !string.IsNullOrEmpty(text)
            ? Data.Where(x => _config.LabelFunction(x)?.ToString()?.Contains(text, StringComparison.InvariantCultureIgnoreCase) ?? false).ToList()
            : Items.Select(x => x.Value).ToList();
        return RunItemsConverter(list);
    }

    public object FindByIds(IReadOnlyList<string> ids)
    {
        // Null or empty ids return an empty sequence without running the converter.
        if (ids is not { Count: > 0 }) return Enumerable.Empty<DataSourceItem>();
        var result = Data.Where(X => ids.Contains(_config.IdFunction(X)));

        var finalResult = result.ToArray();
        return RunItemsConverter(finalResult);
    }

    public override bool Equals(object obj)
    {
        if (obj is DataSource<T> otherDataSource)
        {
            if (otherDataSource.Items is null) return Items is null;
            // Equal only when both sources project equal items in the same sorted order.
            // DataSourceItem's own Equals decides each pair.
            return otherDataSource.Items.SequenceEqual(Items);
        }

        return false;
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hash = 0x0B3E1C05;
            foreach (var item in Items)
            {
                // Combines item hashes by multiply and xor, with overflow wrapping under
                // unchecked. The result depends on item order, matching the ordered comparison in
                // Equals.
                hash = (hash * 0x1000193) ^ item.GetHashCode();
            }

            return hash;
        }
    }
}
