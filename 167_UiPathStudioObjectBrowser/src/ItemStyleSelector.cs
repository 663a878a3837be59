/*
 * Chooses a WPF container style for each item: an ObjectTypeViewModel gets ItemStyle, and any
 * other item, including a null item, gets GroupStyle.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser
{
    public class ItemStyleSelector : StyleSelector
    {
        public Style ItemStyle { get; set; }

        public Style GroupStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ObjectTypeViewModel)
            {
                return ItemStyle;
            }
            return GroupStyle;
        }
    }
}
