using System.Activities.Presentation.Model;
using UiPath.Project;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Workflow.Shared.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>
/// The view model of one activity property shown by a widget in the properties panel: what the
/// property is (id, name, type, flags), its value, and the menu shown beside it.
/// </summary>
public interface IWidgetViewModel : IPropertyViewModel
{
    string PropertyId { get; }

    string Name { get; }

    string Placeholder { get; }

    bool IsVisible { get; }

    bool IsReadOnly { get; }

    bool IsPrincipal { get; }

    bool Required { get; }

    /// <summary>The declared type of the property.</summary>
    Type OriginalType { get; }

    /// <summary>The type that the widget edits the value as (an expression type, for one).</summary>
    object TypeVariant { get; }

    ExpressionLanguage ExpressionLanguage { get; }

    ModelItem ModelItem { get; }

    object DesignerViewModel { get; }

    NestedMenuItem MainAction { get; }

    /// <summary>Raised when the value changes, whoever wrote it.</summary>
    event EventHandler ValueChanged;

    Task<object> GetValue();

    Task SetValue(object value, bool isUserAction = true, bool updateExpression = false);

    IEnumerable<NestedMenuItem> GetMenuItems();

    void SetMainAction(NestedMenuItem menuItem);

    void AddMenuItem(NestedMenuItem menuItem);
}
