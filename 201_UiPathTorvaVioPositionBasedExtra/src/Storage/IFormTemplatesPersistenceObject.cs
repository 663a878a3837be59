namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    /// <summary>
    /// Exists for serialization purposes, so that the persistence layer is forced to respect a
    /// contract.
    /// </summary>
    public interface IFormTemplatesPersistenceObject
    {
        /// <summary>
        /// Both members hold serialized strings, so the persistence layer stores text rather than
        /// objects.
        /// </summary>
        string SerializedTemplates { get; set; }
        string SerializedSettings { get; set; }
    }
}
