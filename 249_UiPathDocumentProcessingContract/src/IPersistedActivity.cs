namespace UiPath.DocumentProcessing.Contracts
{
    /// <summary>
    /// An activity that keeps data of its own (templates, training data, taxonomy mappings) under a
    /// stable id, so the id survives renames and copies of the activity.
    /// </summary>
    public interface IPersistedActivity
    {
        string PersistenceId { get; set; }
    }
}
