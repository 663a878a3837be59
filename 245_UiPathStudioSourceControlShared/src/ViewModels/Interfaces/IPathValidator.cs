namespace UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces
{
    /// <summary>
    /// Represents a result of a <see cref="IPathValidator"/> method
    /// </summary>
    public interface IPathValidationResult
    {
        /// <summary>
        /// Holds the validation error message, if any.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// The path after validation filtering, for use in place of the input.
        /// </summary>
        string FilteredPath { get; }
    }

    public interface IPathValidator
    {
        /// <summary>
        /// Checks a path and reports both the error and the filtered form.
        /// </summary>
        IPathValidationResult Validate(string path);
    }
}
