/*
 * Fills an OfficeInfoForm from detected Office details. Each combo box lists every value of its
 * enum with that value's description text, and the path box gets the install path. A null appInfo
 * leaves the path empty and selects the first item in each box.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using UiPath.Integration.OfficeExtensions.OfficeRepair;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal static class ControlHelpers
    {
        public static void InitializeForm(OfficeAppInfo appInfo, OfficeInfoForm infoForm)
        {
            PopulateComboBoxWithEnumValues(infoForm.Version, typeof(OfficeVersion), appInfo?.Version);
            PopulateComboBoxWithEnumValues(infoForm.Bitness, typeof(OfficeBitness), appInfo?.Bitness);
            infoForm.PathTextBox.Text = appInfo?.InstallPath;
        }

        private static void PopulateComboBoxWithEnumValues(ComboBox comboBox, Type enumType, Enum selectedValue)
        {
            foreach (var value in Enum.GetValues(enumType).Cast<Enum>())
            {
                var comboItem = new ComboBoxItem
                {
                    Content = value.GetDescription(),
                    Tag = value
                };
                // Items are appended without clearing existing ones. The enum value is stored in
                // Tag so the selection can be read back as the enum.
                comboBox.Items.Add(comboItem);
                if (selectedValue != null && value.Equals(selectedValue))
                {
                    comboItem.IsSelected = true;
                }
            }
            if (selectedValue == null)
            {
                comboBox.SelectedIndex = 0;
            }
        }
    }
}
