namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    /// <summary>
    /// Represents the result of an inspection operation.
    /// </summary>
    public interface IInspectionResult
    {
        /// <summary>
        /// Time the inspection took, as reported by the gateway.
        /// </summary>
        long Duration { get; set; }
    }


    /// <summary>
    /// Represents the result of an inspection operation.
    /// </summary>
    public interface IInspectionResult<T> : IInspectionResult
    {
        /// <summary>
        /// The typed payload that the simple mode returns without this wrapper.
        /// </summary>
        T Result { get; set; }
    }
}
