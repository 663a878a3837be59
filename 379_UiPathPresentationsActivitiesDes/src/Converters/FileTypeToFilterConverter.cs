/*
 * Builds a file-dialog filter from the selected save-as type: a localized name "X" whose type
 * extension is "ext" becomes "X|*.ext". Any other value gives the localized PowerPoint files
 * filter, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UiPath.Presentations;
using UiPath.Shared;

namespace UiPath.Presentations.Activities.Design.Converters
{
    public class FileTypeToFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LocalizedEnum localizedEnum && localizedEnum.Value is PresentationSaveAsType presentationType)
            {
                return localizedEnum.Name + "|*." + presentationType.GetExtension();
            }

            return Constants.LocalizedPowerPointFilesFilter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
