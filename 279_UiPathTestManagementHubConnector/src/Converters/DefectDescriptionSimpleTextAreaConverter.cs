/*
 * Plain-text form of the defect description. Title and start time are each followed by a space,
 * and the duration and variation end with a blank line. The details link becomes its leading text,
 * a newline, then "source: url". The logs header line is replaced by two newlines. Each log row
 * becomes one "header: value" line per non-empty cell.
 */
using System.Linq;
using System.Text;
using static System.Environment;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Converters
{
    public class DefectDescriptionSimpleTextAreaConverter : DefectDescriptionConverter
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
            return duration + NewLine + NewLine;
        }

        protected override string ParseVariation(string variation) => variation + NewLine + NewLine;

        protected override string ParseDetailLinksParts(string leadingText, string source, string linkUrl)
        {
            return $"{leadingText}{NewLine}{source}: {linkUrl}";
        }

        protected override string ParseLogsHeader(string logs)
        {
            return $"{NewLine}{NewLine}";
        }

        /// <summary>
        /// Cells are paired by position with the header cells. For example, header "| Time | Level
        /// |" and row "| 10:00 | |" give "Time: 10:00" followed by a blank line. If either split is
        /// null or the cell counts differ, the raw row is returned, followed by two newlines.
        /// </summary>
        protected override string ParseLogsRow(string logsHeader, string logs)
        {
            var headerParts = Parts(logsHeader);
            var partsToParse = Parts(logs);

            if (headerParts == null || partsToParse == null || headerParts.Length != partsToParse.Length)
                return logs + NewLine + NewLine;

            var sb = new StringBuilder();

            for (var i = 0; i < headerParts.Length; i++)
            {
                var value = partsToParse[i];
                if (!string.IsNullOrEmpty(value))
                {
                    sb.AppendLine($"{headerParts[i]}: {value}");
                }
            }

            sb.AppendLine();
            return sb.ToString();
        }

        private static string[] Parts(string log)
        {
            // Trim strips the outer pipes and spaces first, so a leading or trailing '|' adds no
            // empty cell. A null log yields null.
            return Trim(log)?.Split('|')?.Select(x => x.Trim())?.ToArray();
        }
        private static string Trim(string log) => log?.Trim('|')?.Trim();
    }
}
