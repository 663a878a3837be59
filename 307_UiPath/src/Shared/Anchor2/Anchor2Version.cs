namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// This enumeration defines the version of the Anchor2 algorithm that is used.
    /// </summary>
    public enum Anchor2Version
    {
        /// <summary>
        /// V1 is 0, so it is the default value.
        /// </summary>
        V1 = 0,
        V2,
    }
}
