/*
 * Designer view model for sorting a data table, where the sort column can be given in three ways:
 * by name, as a DataColumn or by index. Only one of these is kept visible and filled. Each of the
 * three properties carries menu actions that switch to the other two. Every switch goes through
 * one handler, which shows the chosen property and clears and hides the rest. On load, the layout
 * is picked from whichever property already holds a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Activities.System.Properties;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;

namespace UiPath.Core.Activities
{
    internal class SortDataTableViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// The handler compares the clicked action against these fields by reference, so each
        /// action is created once and shared by the two properties that offer it.
        /// </summary>
        private MenuAction _columnNameMenuAction;
        private MenuAction _dataColumnMenuAction;
        private MenuAction _columnIndexMenuAction;

        public DesignInArgument<DataTable> DataTable { get; set; }

        [Required]
        public DesignInArgument<int?> ColumnIndex { get; set; }

        [Required]
        public DesignInArgument<string> ColumnName { get; set; }

        [Required]
        public DesignInArgument<DataColumn> DataColumn { get; set; }

        public DesignProperty<SortOrder> SortOrder { get; set; }

        public DesignOutArgument<DataTable> OutputDataTable { get; set; }

        protected override void InitializeModel()
        {
            _columnNameMenuAction = GenerateMenuAction(UiPath_System_Activities.SortDataTableColumnNameDisplayName, MenuActionVisibilityHandler);
            _columnIndexMenuAction = GenerateMenuAction(UiPath_System_Activities.SortDataTableColumnIndexDisplayName, MenuActionVisibilityHandler);
            _dataColumnMenuAction = GenerateMenuAction(UiPath_System_Activities.SortDataTableDataColumnDisplayName, MenuActionVisibilityHandler);

            // Each property lists only the two alternatives to itself, and all three actions must
            // exist before this point.
            ColumnName.AddMenuAction(_dataColumnMenuAction);
            ColumnName.AddMenuAction(_columnIndexMenuAction);

            DataColumn.AddMenuAction(_columnNameMenuAction);
            DataColumn.AddMenuAction(_columnIndexMenuAction);

            ColumnIndex.AddMenuAction(_columnNameMenuAction);
            ColumnIndex.AddMenuAction(_dataColumnMenuAction);
            
            InitializeActivityLayout();
        }

        private MenuAction GenerateMenuAction(string displayName, Func<MenuAction, Task> handler, Dictionary<string,string> metadata = null)
        {
            return new MenuAction
            {
                Handler = handler,
                DisplayName = displayName,
                Metadata = metadata ?? new Dictionary<string, string>()
            };
        }

        private void InitializeActivityLayout()
        {
            // If no argument is set, show one of the arguments
            if (ColumnName.Value == null && DataColumn.Value == null && ColumnIndex.Value == null)
            {
                HandleArgumentSwitch(ColumnName, DataColumn, ColumnIndex);
            }
            else
            {
                // Called with no action, so the handler picks the first property that holds a
                // value.
                MenuActionVisibilityHandler();
            }
        }

        private Task MenuActionVisibilityHandler(MenuAction action = null)
        {
            // With a null action the checks run in the order ColumnName, DataColumn, ColumnIndex.
            // If both DataColumn and ColumnIndex hold values at load, DataColumn stays and
            // ColumnIndex is cleared. An action that matches none of the three changes nothing.
            if (action == _columnNameMenuAction || (action == null && ColumnName.Value != null))
            {
                HandleArgumentSwitch(ColumnName, DataColumn, ColumnIndex);
            }
            else if (action == _dataColumnMenuAction || (action == null && DataColumn.Value != null))
            {
                HandleArgumentSwitch(DataColumn, ColumnName, ColumnIndex);
            }
            else if (action == _columnIndexMenuAction || (action == null && ColumnIndex.Value != null))
            {
                HandleArgumentSwitch(ColumnIndex, ColumnName, DataColumn);
            }

            return Task.CompletedTask;
        }

        private void HandleArgumentSwitch(DesignProperty propertyToShow, params DesignProperty[] propertiesToHide)
        {
            propertyToShow.IsVisible = true;

            foreach (var prop in propertiesToHide)
            {
                // Clearing both the design property and the model item keeps a hidden alternative
                // from holding a value next to the shown one.
                prop.Value = null;
                prop.IsVisible = false;
                ModelItem.Properties[prop.Name].SetValue(null);
            }
        }
    }
}
