/*
 * Contract for a disposable designer view model over an activity's ModelItem. It is initialized or
 * refreshed with optional property values and exposes properties and validation errors. It takes
 * edits through UpdateAsync and commits them with AcceptChangesAsync. Data-source lookups take a
 * property name and return untyped results.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels
{
    public interface IDesignerPropertiesViewModel : IDisposable
    {
        /// <summary>
        /// The default interface implementation returns default(T), so implementers that expose no
        /// services need not override it.
        /// </summary>
        public T? GetActivityRegisteredService<T>() => default;
        ViewModelOptions Options { get; }

        ValueTask<IEnumerable<ReadOnlyDesignProperty>> GetOutArgumentsPropertiesAsync();

        ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync();
        ModelItem ModelItem { get; set; }

        ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync();

        IEnumerable<ValidationResult> ValidationErrors { get; }

        ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null);
        ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null);

        ValueTask<AcceptChangesResult> AcceptChangesAsync();

        ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object? value);

        ValueTask<ReadOnlyDesignProperty> GetPropertyByNameAsync(string name);

        ValueTask<object?> TryConvertPropertyValueAsync(string propertyName, params string[] values);

        ValueTask<object?> GetDataSourceByText(string propertyName, string? text = null);

        ValueTask<object?> GetDataSourceByIds(string propertyName, params string[] ids);
    }
}
