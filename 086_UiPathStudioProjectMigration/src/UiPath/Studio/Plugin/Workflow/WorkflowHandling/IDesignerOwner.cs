using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Owns an open workflow designer and hands out the services of its editing context; null for
    /// a service the designer does not have. It also gives the workflow's file, root model item,
    /// activity builder, view, selection and root variables, takes the types and namespaces that
    /// the workflow's expressions need, and runs the designer's drag and drop behaviours.
    /// </summary>
    public interface IDesignerOwner
    {
        T GetService<T>() where T : class;

        string FilePath { get; }

        /// <summary>Tells this designer apart from the others that are open.</summary>
        string UniqueId { get; }

        ModelItem GetRootModelItem();

        ActivityBuilder GetActivityBuilder();

        DesignerView GetDesignerView();

        IEnumerable<ModelItem> GetSelectedItems();

        IEnumerable<ModelItem> GetRootVariables();

        void RegisterTypes(IEnumerable<Type> types);

        void RegisterNamespaces(IEnumerable<string> namespaces);

        void AddPreviewCanExecuteHandler(CanExecuteRoutedEventHandler handler);

        void RemovePreviewCanExecuteHandler(CanExecuteRoutedEventHandler handler);

        void ExecuteDragBehaviors(DragEventArgs args);

        void ExecuteDropBehaviors(DragEventArgs args);
    }
}
