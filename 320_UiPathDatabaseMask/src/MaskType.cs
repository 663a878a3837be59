namespace UiPath.DatabaseMask
{
    /// <summary>
    /// Defines the type of mask
    /// If Attribute defined without MaskType then <see cref="Default"/> type is  masking type
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// Zero, so an unset MaskType value means Default.
        /// </summary>
        Default = 0,
        Email,
        Random,
        CustomString
    }
}
