/*
 * Chooses a row style for tree-list items by their view-model type. Entity nodes get NodeStyle,
 * other tree nodes get RootStyle, and anything that is not a tree node gets LeafStyle. A style
 * left unset is returned as null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.Entities.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    [ExcludeFromCodeCoverage]
    internal class CustomTreeListViewItemStyleSelector : StyleSelector
    {
        public Style NodeStyle { get; set; }

        public Style RootStyle { get; set; }

        public Style LeafStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ITreeNodeViewModel)
            {
                // The entity check sits inside the tree-node check, so an entity view model that
                // is not also a tree node falls through to LeafStyle.
                if (item is IEntityNodeViewModel)
                {
                    return NodeStyle;
                }

                return RootStyle;
            }

            return LeafStyle;
        }
    }
}
