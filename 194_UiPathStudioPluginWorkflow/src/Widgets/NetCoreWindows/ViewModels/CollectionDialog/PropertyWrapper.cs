using System.Activities.DesignViewModels;

namespace UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

/// <summary>
/// One value entry of a collection or filter dialog: its type, its value and name, and what the
/// widget that edits it needs (its data source and widget type).
/// </summary>
public sealed class PropertyWrapper
{
    public PropertyWrapper(ITypeVariant typeVariant, object value, IDataSource dataSource = null, string widgetType = null)
        : this(typeVariant, value, null, dataSource, widgetType)
    {
    }

    public PropertyWrapper(ITypeVariant typeVariant, object value, string name, IDataSource dataSource = null, string widgetType = null)
    {
        TypeVariant = typeVariant;
        Value = value;
        Name = name;
        DataSource = dataSource;
        WidgetType = widgetType;
    }

    public ITypeVariant TypeVariant { get; }

    public object Value { get; }

    public string Name { get; }

    public IDataSource DataSource { get; }

    public string WidgetType { get; }
}
