namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that returns bool.
    /// </summary>
    internal class EqualityToBoolConverter : UiPath.Shared.Activities.Design.Converters.EqualityToGenericConverter<bool>
    {
        /// <summary>
        /// Equal values produce true and unequal values produce false.
        /// </summary>
        public EqualityToBoolConverter()
        {
            Equal = true;
            NotEqual = false;
        }
    }
}
