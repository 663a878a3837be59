using System.Activities;
using System.Activities.DesignViewModels;

namespace UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

/// <summary>
/// One argument entry of a collection or dictionary dialog: its type, its argument and direction,
/// and what the widget that edits it needs (its data source and widget type).
/// </summary>
public sealed class ArgumentPropertyWrapper
{
    public ArgumentPropertyWrapper(ITypeVariant typeVariant, Argument argument = null, ArgumentDirection argumentDirection = ArgumentDirection.In, IDataSource dataSource = null, string widgetType = null)
    {
        TypeVariant = typeVariant;
        Argument = argument;
        ArgumentDirection = argumentDirection;
        DataSource = dataSource;
        WidgetType = widgetType;
    }

    public ITypeVariant TypeVariant { get; }

    public Argument Argument { get; }

    public ArgumentDirection ArgumentDirection { get; }

    public IDataSource DataSource { get; }

    public string WidgetType { get; }
}
