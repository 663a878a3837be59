// Stand-in for the commercial WPF tree list controls: the tree list box and view keep their root
// item, filter, adapter, columns and selection as dependency properties so that XAML can bind
// them; no items are drawn. The item adapter hands drags to the overridable data-object method.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Data.Filtering;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/grids", "ActiproSoftware.Windows.Controls.Grids")]

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListBox : Control
    {
        public static readonly DependencyProperty RootItemProperty =
            DependencyProperty.Register(nameof(RootItem), typeof(object), typeof(TreeListBox));

        public static readonly DependencyProperty DataFilterProperty =
            DependencyProperty.Register(nameof(DataFilter), typeof(IDataFilter), typeof(TreeListBox));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(TreeListBox));

        public object RootItem
        {
            get => GetValue(RootItemProperty);
            set => SetValue(RootItemProperty, value);
        }

        public IDataFilter DataFilter
        {
            get => (IDataFilter)GetValue(DataFilterProperty);
            set => SetValue(DataFilterProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsRootItemVisible { get; set; } = true;

        public TreeListBoxItemAdapter ItemAdapter { get; set; }

        public StyleSelector ItemContainerStyleSelector { get; set; }
    }

    public class TreeListView : TreeListBox
    {
        public Collection<TreeListViewColumn> Columns { get; } = new Collection<TreeListViewColumn>();
    }

    public class TreeListViewColumn : DependencyObject
    {
        public DataTemplateSelector CellTemplateSelector { get; set; }
    }

    public class TreeListBoxItem : ContentControl
    {
    }

    /// <summary>
    /// Tells the tree how to read its items (children and expansion by property path) and what a
    /// drag of items carries.
    /// </summary>
    public class TreeListBoxItemAdapter : DependencyObject
    {
        public string ChildrenPath { get; set; }

        public string IsExpandedPath { get; set; }

        /// <summary>Fills the drag's data object; the default offers no drag.</summary>
        public virtual DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            return DragDropEffects.None;
        }
    }
}
