using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Owns an open workflow designer: hands out the services of its editing context (null for one it
/// does not have), its root model item and view, and runs the designer's drag and drop behaviors.
/// </summary>
public interface IDesignerOwner
{
    string UniqueId { get; }

    string FilePath { get; }

    T GetService<T>() where T : class;

    ModelItem GetRootModelItem();

    ActivityBuilder GetActivityBuilder();

    DesignerView GetDesignerView();

    IEnumerable<ModelItem> GetSelectedItems();

    IEnumerable<ModelItem> GetRootVariables();

    void RegisterTypes(IEnumerable<Type> types);

    void RegisterNamespaces(IEnumerable<string> namespaces);

    void AddPreviewCanExecuteHandler(CanExecuteRoutedEventHandler handler);

    void RemovePreviewCanExecuteHandler(CanExecuteRoutedEventHandler handler);

    void ExecuteDropBehaviors(DragEventArgs args);

    void ExecuteDragBehaviors(DragEventArgs args);
}
