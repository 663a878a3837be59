namespace UiPath.Studio.TMHApi.DataContracts
{
    /// <summary>
    /// The answer of an operation whose body is not read.
    /// </summary>
    public class Empty
    {
    }
}
