namespace UiPath.Models.Service
{
    /// <summary>
    /// A set of connection details that can be validated and compared with new settings to detect a
    /// change.
    /// </summary>
    public interface IConnectionInfo
    {
        /// <summary>
        /// Checks whether the object is a valid connection
        /// </summary>
        /// <returns>Information on whether the object is valid or not</returns>
        bool IsValid();

        /// <summary>
        /// Validates the data needed for the connection or throws an exception if not valid
        /// </summary>
        void Validate();

        /// <summary>
        /// Check whether the parameters used to create the object are the same as those passed in
        /// </summary>
        /// <param name="orchestratorUrl">Orchestrator Api instance url</param>
        /// <param name="machineKey">Machine key</param>
        /// <param name="clientSecret">Client secret</param>
        /// <param name="preIssuedMachineAccessToken">Pre-issued machine access token</param>
        /// <returns>Whether the parameters are the same as the ones used to construct the object</returns>
        bool IsTheSameAs(string orchestratorUrl, string machineKey, string clientSecret, string preIssuedMachineAccessToken);
    }
}
