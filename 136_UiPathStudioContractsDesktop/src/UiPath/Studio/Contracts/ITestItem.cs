namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A project tree item that is (or holds) a test of the project.
    /// </summary>
    public interface ITestItem
    {
    }
}
