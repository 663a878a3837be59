namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Converter that performs boolean 'AND' operation.
    /// </summary>
    internal class MultipleBooleanAndConverter : UiPath.Shared.Activities.Design.Converters.MultipleBooleanAndConverter
    {
    }
}
