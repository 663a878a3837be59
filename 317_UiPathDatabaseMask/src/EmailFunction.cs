namespace UiPath.DatabaseMask {
    /// <summary>
    /// Email Dynamic Mask
    /// </summary>
    internal class EmailFunction : IMaskFunction {
        /// <summary>
        /// Gets the string representation of the Mask Function
        /// </summary>
        /// <returns>The string representation of the Mask Function</returns>
        public string GetRepresentation() {
            // Has no arguments, so one shared instance is enough.
            return "email()";
        }
    }
}
