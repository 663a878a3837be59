/*
 * Two-way multi-binding between an enum value that names a wizard page and the WizardPage itself.
 * values[0] is the enum value or its number, values[1] is the Wizard, and the parameter is the
 * enum Type. A page matches when its Name equals the member name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.Studio.Shared.Converters
{
    public class WizardPageToEnumConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }
            
            var enumType = parameter as Type;
            // Enum.ToObject accepts a member or a number. An undefined number such as 7 prints as
            // "7", matches no page, and gives null.
            var wizPage = Enum.ToObject(enumType, values[0]);

            var wizard = values[1] as Wizard;
            if (wizard == null)
            {
                return DependencyProperty.UnsetValue;
            }
            var page = wizard.Items.OfType<WizardPage>().FirstOrDefault(i => i.Name == wizPage.ToString());
            return page;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            Type enumType = parameter as Type;
            var page = value as WizardPage;
            // Requires value to be a WizardPage whose Name parses as a member of the enum;
            // otherwise it throws.
            var wizard = page.Parent as Wizard;
            
            object newValue = Enum.Parse(enumType, page.Name);
            return new object[] { newValue, wizard };
        }
    }
}
