namespace UiPath.Studio.Forms.Contracts
{
    /// <summary>
    /// Generates ID map for Forms.
    /// </summary>
    public interface IFormsIdMapGeneratorService
    {
        /// <summary>
        /// Triggers generation of the ID map for Forms.
        /// </summary>
        void Generate();
    }
}
