/*
 * Two enums for CSV activities, each value with a localized display name. DelimiterOptions stores
 * each delimiter's character code as its value, so (char)DelimiterOptions.Pipe gives '|'.
 * CsvWriteAction picks whether to append to a file or write it.
 */
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.Properties;

namespace UiPath.CSV.Activities
{
    public enum DelimiterOptions
    {
        [LocalizedDisplayName(nameof(Resources.DelimitatorOptions_Comma))]
        Comma = ',',
        [LocalizedDisplayName(nameof(Resources.DelimitatorOptions_Semicolon))]
        Semicolon = ';',
        [LocalizedDisplayName(nameof(Resources.DelimitatorOptions_Pipe))]
        Pipe = '|',
        [LocalizedDisplayName(nameof(Resources.DelimitatorOptions_Caret))]
        Caret = '^',
        [LocalizedDisplayName(nameof(Resources.DelimitatorOptions_Tab))]
        Tab = '\t'
    }

    /// <summary>
    /// Append is 0 and so is the default value of this enum.
    /// </summary>
    public enum CsvWriteAction
    {
        Append,
        Write
    } 
}
