using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.Trees
{
    /// <summary>
    /// One tree made of the top nodes of several tree view models, in their order; a search goes
    /// to each of them.
    /// </summary>
    public class CompositeGenericTreeViewModel : NotifyPropertyChangedImpl, IGenericTreeViewModel
    {
        private readonly IReadOnlyList<IGenericTreeViewModel> _treeViewModels;

        public CompositeGenericTreeViewModel(IReadOnlyList<IGenericTreeViewModel> treeViewModels, ICommandFactory commandFactory)
        {
            _treeViewModels = treeViewModels;
            SearchCommand = commandFactory?.CreateCommand<string>(Search);
            foreach (var treeViewModel in treeViewModels.OfType<INotifyPropertyChanged>())
            {
                treeViewModel.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Nodes))
                    {
                        OnPropertyChanged(nameof(Nodes));
                    }
                };
            }
        }

        public IEnumerable Nodes => _treeViewModels.SelectMany(treeViewModel => treeViewModel.Nodes.Cast<object>()).ToList();

        public ICommand SearchCommand { get; }

        public void Search(string searchText)
        {
            foreach (var treeViewModel in _treeViewModels)
            {
                treeViewModel.Search(searchText);
            }
        }
    }
}
