/*
 * Turns defect description parts into plain text. The title and start time end with a space, and
 * the duration and variation end with a blank line. Detail links put the source and URL on their
 * own line. The logs header keeps none of its text and gives only a blank gap, and each log row is
 * paired cell by cell with that header's column names.
 */
#nullable enable
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Converters;

public class ServiceNowDefectDescriptionConverter : DefectDescriptionConverter
{
    protected override string ParseTitle(string title)
    {
        return title + " ";
    }

    protected override string ParseStartTime(string startTime)
    {
        return startTime + " ";
    }

    protected override string ParseDuration(string duration)
    {
        return duration + Environment.NewLine + Environment.NewLine;
    }

    protected override string ParseVariation(string variation) =>
        variation + Environment.NewLine + Environment.NewLine;

    protected override string ParseDetailLinksParts(string leadingText, string source, string linkUrl)
    {
        return $"{leadingText}{Environment.NewLine}{source}: {linkUrl}";
    }

    protected override string ParseLogsHeader(string logs)
    {
        return Environment.NewLine + Environment.NewLine;
    }

    protected override string ParseLogsRow(string logsHeader, string logs)
    {
        var logHeaders = logsHeader?.Split("|");
        var wordValues = logs?.Split("|");
        // Pairing needs both strings split on "|" to have equal counts. Otherwise the row is
        // returned as it is, followed by a blank line.
        var matchingQueue= logHeaders != null
                           && wordValues != null
                           && logHeaders.Length == wordValues.Length;

        if (!matchingQueue)
        {
            return logs + Environment.NewLine + Environment.NewLine;
        }

        var result = new System.Text.StringBuilder();

        for (var index = 0; index < logHeaders!.Length; index++)
        {
            var current = wordValues![index];
            // Empty cells are dropped. For example, the header "Time|Level" with the row "10:00|"
            // gives only "Time: 10:00".
            if (string.IsNullOrEmpty(current))
            {
                continue;
            }

            result.AppendLine($"{logHeaders[index]}: {current}");
        }

        // The extra empty line separates this row from the next one.
        result.AppendLine();

        return result.ToString();
    }
}
