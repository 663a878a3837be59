namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// What the caller asks of a factory that opens a file, beside its path; a factory reads the kinds of
    /// options it knows and ignores the others.
    /// </summary>
    public interface IOpenOptions
    {
    }
}
