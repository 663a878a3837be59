/*
 * Picks one of three caller-supplied WPF styles for each tree item by runtime type: entity nodes
 * get NodeStyle, other tree nodes get RootStyle, and anything that is not a tree node gets
 * LeafStyle.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    [ExcludeFromCodeCoverage]
    internal sealed class CustomTreeListViewItemStyleSelector : StyleSelector
    {
        public Style NodeStyle { get; set; }

        public Style RootStyle { get; set; }

        public Style LeafStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ITreeNodeViewModel)
            {
                // An entity node is also a tree node, so the entity test inside this branch is
                // what separates NodeStyle from RootStyle.
                return item is IEntityNodeViewModel ? NodeStyle : RootStyle;
            }

            return LeafStyle;
        }
    }
}
