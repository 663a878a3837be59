/*
 * View model for the dialog that shows a test case's data variation table and lets the user pick
 * rows to run. InitializeData loads the table through IDataVariationService, and the window pushes
 * selected rows into SelectedItems. A PropertyChanged handler that the class attaches to itself
 * keeps SelectedCount and the enabled state of RunCommand in step. Run and Cancel only close the
 * dialog with true or false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.QA.ViewModels
{
    internal class ViewDataVariationViewModel : DialogViewModelBase
    {
        private System.Data.DataTable _data;
        private IEnumerable<DataRowView> _selectedItems;
        private int _selectedCount;
        private readonly IDataVariationService _dataVariationService;

        public ViewDataVariationViewModel(ICommandFactory commandFactory, IDataVariationService dataVariationService)
            : base(commandFactory)
        {
            this._dataVariationService = dataVariationService;
            
            this.PropertyChanged += this.OnPropertyChanged;
            this.RunCommand = commandFactory.CreateTaskCommand(this.Run, this.CanRun);
            this.CancelCommand = commandFactory.CreateCommand(this.Cancel);
        }

        internal delegate ViewDataVariationViewModel Factory();

        public async Task InitializeData(IProject project, TestCaseFileProjectItem testCaseFileProjectItem)
        {
            // Assigns the field, not Data, so no change notification is raised; the table is null
            // when the variation file does not exist.
            this._data = await this._dataVariationService.GetDataVariation(project, testCaseFileProjectItem);
        }

        public Command CancelCommand { get; }

        public TaskCommand RunCommand { get; }

        public System.Data.DataTable Data
        {
            get => this._data;
            set => this.SetIfChanged(value, ref this._data);
        }

        public int SelectedCount
        {
            get => this._selectedCount;
            set => this.SetIfChanged(value, ref this._selectedCount);
        }

        public void Cancel()
        {
            this.RequestClose(false);
        }

        public async Task Run()
        {
            this.RequestClose(true);
        }

        /// <summary>
        /// Run is enabled once any selection list has been assigned, even an empty one, and stays
        /// disabled only while SelectedItems is null.
        /// </summary>
        private bool CanRun()
        {
            return this.SelectedItems != null;
        }

        public IEnumerable<DataRowView> SelectedItems
        {
            get => this._selectedItems;
            set => this.SetIfChanged(value, ref this._selectedItems);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change re-evaluates RunCommand, including the SelectedCount change
            // made just below.
            this.RunCommand.RaiseCanExecuteChanged();

            if (e.PropertyName == nameof(this.SelectedItems))
            {
                // Example: selecting all of 4 rows sets SelectedCount to 4; a null selection gives
                // 0.
                this.SelectedCount = this.SelectedItems?.Count() ?? 0;
            }
        }
    }
}
