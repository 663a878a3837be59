/*
 * A positional record bundling a summary, a description and one named file stream.
 */
namespace UiPath.ClipboardAI.Models;

internal record JiraRequest(string Summary, string Description, Stream FileStream, string FileName);
