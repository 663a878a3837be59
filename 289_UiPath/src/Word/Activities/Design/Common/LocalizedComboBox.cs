/*
 * Fills any WPF Selector with the localized entries of enum T. Each entry shows its Name, and its
 * Value becomes the selected value.
 */
using System.Windows.Controls.Primitives;
using UiPath.Shared;

namespace UiPath.Word.Activities.Design.Common
{
    internal static class LocalizedComboBox
    {
        #region Static Methods

        internal static void SetDescriptions<T>(Selector selector)
            where T : struct
        {
            var values = LocalizedEnum<T>.GetLocalizedValues();
            selector.ItemsSource = values;
            selector.DisplayMemberPath = "Name";
            selector.SelectedValuePath = "Value";
        }

        #endregion
    }
}
