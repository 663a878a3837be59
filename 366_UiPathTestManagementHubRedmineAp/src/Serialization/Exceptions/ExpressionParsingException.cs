namespace UiPath.TestManagementHub.RedmineApi.Serialization.Exceptions;

/// <summary>
/// A value could not be read; it stands for the error of a failed task that recorded none.
/// </summary>
public class ExpressionParsingException : Exception
{
    public ExpressionParsingException(string message) : base(message)
    {
    }
}
