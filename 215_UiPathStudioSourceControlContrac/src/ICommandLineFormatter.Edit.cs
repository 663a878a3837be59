namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Builds the arguments for an edit command; the working folder is optional and defaults to
    /// null.
    /// </summary>
    public interface IEditCommandLineFormatter
    {
        /// <summary>
        /// Formats the arguments needed for a SourceControlProvider's Edit command, as requested by the user.
        /// </summary>
        /// <param name="files">The files we want to edit</param>
        /// <param name="workingFolder">The working folder if present</param>
        /// <returns>The formatted command line arguments</returns>
        string FormatEditArguments(string[] files, string workingFolder = null);
    }
}
