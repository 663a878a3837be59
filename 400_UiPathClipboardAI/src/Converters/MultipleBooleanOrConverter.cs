namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Converter that performs boolean 'OR' operation.
    /// </summary>
    internal class MultipleBooleanOrConverter : UiPath.Shared.Activities.Design.Converters.MultipleBooleanOrConverter
    {
    }
}
