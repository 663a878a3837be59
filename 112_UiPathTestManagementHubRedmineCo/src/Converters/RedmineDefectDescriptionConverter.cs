/*
 * Formats defect descriptions for Redmine by ending each section with a line break and writing
 * detail links in Markdown style as [source](url), followed by a blank line.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;

namespace UiPath.TestManagementHub.Redmine.Connector.Converters;

public class RedmineDefectDescriptionConverter : DefectDescriptionConverter
{
    protected override string ParseTitle(string title) => AppendNewLine(title);
    protected override string ParseStartTime(string startTime) => AppendNewLine(startTime);
    protected override string ParseDuration(string duration) => AppendNewLine(duration);
    protected override string ParseVariation(string variation) => AppendNewLine(variation);
    /// <summary>
    /// The two newlines leave an empty line after each link.
    /// </summary>
    protected override string ParseDetailLinksParts(string leadingText, string source, string linkUrl) => leadingText + $"[{source}]({linkUrl})" + Environment.NewLine + Environment.NewLine;
    protected override string ParseLogsHeader(string logs) => AppendNewLine(logs);
    
    /// <summary>
    /// The header argument is ignored, and each row is written on its own line.
    /// </summary>
    protected override string ParseLogsRow(string logsHeader, string logs) => AppendNewLine(logs);

    private string AppendNewLine(string text)
    {
        return (text + Environment.NewLine);
    }
}
