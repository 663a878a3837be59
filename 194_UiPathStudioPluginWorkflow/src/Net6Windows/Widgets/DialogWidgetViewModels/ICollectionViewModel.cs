/*
 * Contract for a collection dialog view model that raises property change notifications. It can
 * initialize and save asynchronously, add items, report whether it is empty, and raise an event
 * asking to be closed.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    public interface ICollectionViewModel : INotifyPropertyChanged
    {
        void Add();

        Task Save();

        bool IsEmpty();

        event EventHandler RequestClose;

        Task Initialize();
    }
}
