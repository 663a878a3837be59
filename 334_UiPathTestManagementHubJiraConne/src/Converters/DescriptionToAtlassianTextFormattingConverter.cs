/*
 * Renders defect description parts for Jira. Each section gets a trailing newline, and detail
 * links use Jira wiki link markup. For example, leadingText "See ", source "Run" and linkUrl u
 * yield "See [Run|u]" followed by a newline.
 */
using System;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;

namespace UiPath.TestManagementHub.Jira.Connector.Converters;

public class DescriptionToAtlassianTextFormattingConverter : DefectDescriptionConverter
{
    protected override string ParseTitle(string title) => AppendNewLine(title);

    protected override string ParseStartTime(string startTime) => AppendNewLine(startTime);

    protected override string ParseDuration(string duration) => AppendNewLine(duration);

    protected override string ParseVariation(string variation) => AppendNewLine(variation);

    protected override string ParseDetailLinksParts(string leadingText, string source, string linkUrl) => $"{leadingText}[{source}|{linkUrl}]{Environment.NewLine}";

    protected override string ParseLogsHeader(string logs) => AppendNewLine(logs);

    /// <summary>
    /// Only the row text is emitted; the header argument does not appear in the output.
    /// </summary>
    protected override string ParseLogsRow(string logsHeader, string logs) => AppendNewLine(logs);

    /// <summary>
    /// Environment.NewLine follows the host platform, so the separator is "\r\n" on Windows and
    /// "\n" elsewhere.
    /// </summary>
    private string AppendNewLine(string text) => text + Environment.NewLine;
}
