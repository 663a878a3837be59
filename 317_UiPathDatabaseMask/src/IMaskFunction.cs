namespace UiPath.DatabaseMask {
    /// <summary>
    /// The Mask Function interface
    /// </summary>
    public interface IMaskFunction {
        /// <summary>
        /// Gets the string representation of the Mask Function
        /// </summary>
        /// <returns>The string representation of the Mask Function</returns>
        string GetRepresentation();
    }
}
