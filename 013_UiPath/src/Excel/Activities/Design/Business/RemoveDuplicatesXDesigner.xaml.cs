/*
 * Keeps a column-list view model in step with the designer's model item and connects the add and
 * remove buttons to it. Each remove button carries its column's model item in Tag. After a column
 * is added, focus moves into its row once the UI is idle.
 */
using System;
using System.Activities.Presentation.Model;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business
{
	public partial class RemoveDuplicatesXDesigner
	{
		public ColumnViewModel ColumnViewModelInstance { get; }

		public RemoveDuplicatesXDesigner()
		{
			ColumnViewModelInstance = new ColumnViewModel();
			InitializeComponent();
		}

		protected override void OnModelItemChanged(object newItem)
		{
			base.OnModelItemChanged(newItem);
			// Runs after the base call has updated ModelItem, so the view model always receives
			// the current item.
			ColumnViewModelInstance.SetModelItem(ModelItem);
		}

		public void Remove_Click(object sender, RoutedEventArgs e)
		{
			// A button whose Tag is not a ModelItem does nothing.
			var columnModelItem = ((Button)sender).Tag as ModelItem;
			if (columnModelItem != null)
				ColumnViewModelInstance.RemoveColumn(columnModelItem);
		}

		public void Add_Click(object sender, RoutedEventArgs e)
		{
			var addedItem = ColumnViewModelInstance.AddNewColumn();
			if (addedItem != null)
			{
				// ApplicationIdle waits until the list has generated the new item's container;
				// called earlier, ContainerFromItem could return null.
				Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
				{
					try
					{
						var frameworkElement =
							ColumnsToCompare.ItemContainerGenerator.ContainerFromItem(addedItem) as UIElement;
						frameworkElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
					}
					catch (Exception exception)
					{
						Trace.TraceWarning($"Could not set focus to new column. Exception {exception}");
					}
				}));
			}
		}
	}
}
