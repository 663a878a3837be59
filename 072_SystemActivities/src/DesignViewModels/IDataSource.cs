using System.Collections.Generic;
using System.ComponentModel;

namespace System.Activities.DesignViewModels;

/// <summary>
/// Pickable items for a property; raises PropertyChanged when its content changes.
/// </summary>
public interface IDataSource : INotifyPropertyChanged
{
    bool IsMultipleChoice { get; }

    IReadOnlyList<DataSourceItem> Items { get; }

    /// Find for a single selection specified by id
    /// @param id - id to find
    object FindSingleSelection(string id);

    /// Find multiple selection specified by ids
    /// @param ids - ids to find
    object FindMultipleSelection(IReadOnlyList<string> ids);

    /// Find selection specified by value
    /// @param propertyValue - value to find
    IReadOnlyList<DataSourceItem> CurrentSelection(object propertyValue);

    object Search(string text);
    
    object FindByIds(IReadOnlyList<string> ids);

    /// <summary>
    /// Default implementation returns null, so callers must handle missing options.
    /// </summary>
    public DataSourceOptions Options => null;
}

public class DataSourceOptions
{
    public string StatusMessage { get; set; }
    public LoadMoreBehavior LoadMoreBehavior { get; set; }
}
