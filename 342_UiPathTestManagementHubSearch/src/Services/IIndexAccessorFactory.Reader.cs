namespace UiPath.TestManagementHub.Search.Services;

public partial interface IIndexAccessorFactory
{
    /// <summary>
    /// A reader of the index; it offers nothing beyond holding the reader open.
    /// </summary>
    public interface IIndexReaderWrapper
    {
    }
}
