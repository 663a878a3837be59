namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;

/// <summary>
/// The code fix service's answer: why the code fails and, when it could fix it, the whole fixed file.
/// </summary>
public class CodeFixResponseModel
{
    public string Reasoning { get; set; }

    public string FixedCode { get; set; }
}

/// <summary>
/// Which coded workflow a fix is for, and the correlation id of its card's requests.
/// </summary>
public class CodeFixSuggestionData
{
    public string CodeSourceFilePath { get; set; }

    public string CorrelationId { get; set; }
}

/// <summary>
/// One compile error sent with a code fix request.
/// </summary>
public class CodeErrorModel
{
    public string ErrorCode { get; set; }

    public string ErrorMessage { get; set; }

    public string LineNumber { get; set; }
}
