namespace UiPath.Solution.Common.Commands;

/// <summary>
/// The outcome of one tool run within an operation; an error code of 0 is a success.
/// </summary>
public class CommandResult
{
    public string ToolId { get; set; }
    public int ErrorCode { get; set; }
    public string Message { get; set; }
    public bool Success => ErrorCode == 0;
}
