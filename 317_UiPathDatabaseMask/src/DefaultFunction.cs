namespace UiPath.DatabaseMask {
    /// <summary>
    /// Default Dynamic Mask
    /// </summary>
    internal class DefaultFunction : IMaskFunction {
        /// <summary>
        /// Gets the string representation of the Mask Function
        /// </summary>
        /// <returns>The string representation of the Mask Function</returns>
        public string GetRepresentation() {
            // Has no arguments, so one shared instance is enough.
            return "default()";
        }
    }
}
