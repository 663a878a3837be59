/*
 * One-way WPF converter that turns a localized WordSaveAsType entry into a file-dialog filter of
 * the form name|*.extension. Any other input gets the generic Word filter resource.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UiPath.Shared;
using UiPath.Word.Activities.Design.Properties;

namespace UiPath.Word.Activities.Design.Converters
{
    public class FileTypeToFilterConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LocalizedEnum localizedEnum && localizedEnum.Value is WordSaveAsType val)
            {
                // For example, an entry named "Word Document" whose type reports the extension
                // docx yields "Word Document|*.docx".
                return localizedEnum.Name + "|*." + val.GetExtension();
            }

            return UiPath_Word_Activities_Design.WordFilter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so converting back always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
