namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that returns <see cref="bool"/>.
    /// </summary>
    internal class GreaterThanToBoolConverter : GreaterThanToGenericConverter<bool>
    {
        /// <summary>
        /// A greater-than result produces true, and anything else produces false.
        /// </summary>
        public GreaterThanToBoolConverter()
        {
            True = true;
            False = false;
        }
    }
}
