/*
 * Renders a defect description as HTML by overriding the hooks of a base description converter.
 * The raw description is HTML-encoded first. Title, start time, duration and variation values each
 * get a trailing line break, and detail links become anchors. Pipe-separated log lines become
 * cells of a bordered table, which the logs header opens and the footer closes.
 */
using System.Web;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Converters
{
    public class DescriptionToHtmlConverter : DefectDescriptionConverter
    {
        protected override string PreprocessDescription(string description)
        {
            // Encodes markup characters, so "a<b" becomes "a&lt;b" and description text cannot
            // open tags of its own.
            return HttpUtility.HtmlEncode(description);
        }

        protected override string GetFooter() => "</table>";

        protected override string ParseTitle(string title) => AppendBreak(title);

        protected override string ParseStartTime(string startTime) => AppendBreak(startTime);

        protected override string ParseDuration(string duration) => AppendBreak(duration);

        protected override string ParseVariation(string variation) => AppendBreak(variation);

        /// <summary>
        /// The link URL is inserted as a quoted attribute, with its double quotes escaped.
        /// </summary>
        protected override string ParseDetailLinksParts(string leadingText, string source, string linkUrl) => $"<a href=\"{linkUrl.Replace("\"", "&quot;")}\">{leadingText} {source}</a>";

        protected override string ParseLogsHeader(string logs)
        {
            logs = Trim(logs);
            // Example: "|Time|Level|" trims to "Time|Level" and yields two styled th cells in one
            // header row.
            return $"<br/><table {GetTableBorderStyle()}><tr><th {GetTableBorderStyle()}>{logs.Replace("|", "</th><th " + GetTableBorderStyle() + ">")}</th></tr>";
        }

        protected override string ParseLogsRow(string logsHeader, string logs)
        {
            logs = Trim(logs);
            return $"<tr><td {GetTableBorderStyle()}>{logs.Replace("|", "</td><td " + GetTableBorderStyle() + ">")}</td></tr>";
        }

        private static string AppendBreak(string text) => text + "<br/>";

        private static string GetTableBorderStyle() => "style =\"border:1px solid black; border-collapse: collapse;\"";

        /// <summary>
        /// Outer pipes are stripped before whitespace, so "| a | b |" becomes "a | b", while " |a|"
        /// becomes "|a" because the leading space stops the first trim.
        /// </summary>
        private static string Trim(string text) => text.Trim('|').Trim();
    }
}
