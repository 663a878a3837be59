/*
 * Turns a defect description into another text layout, using a template method. Convert splits the
 * text into lines and chooses a role for each line by its position. It passes each line to the
 * abstract formatter for that role and joins the results between an optional header and footer.
 * Subclasses supply the formatters. They can also override the preprocessing, header, footer and
 * separator hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Converters
{
    public abstract class DefectDescriptionConverter
    {
        /// <summary>
        /// Group 1 is "Details:" plus one whitespace character, group 2 the bracketed text and
        /// group 3 the parenthesised target. For example, "Details: [Log](u)" yields "Details: ",
        /// "Log" and "u".
        /// </summary>
        private const string DetailsLinkRegex = @"(Details:\s)\[(.*)\]\((.*)\)";
        private const string VariationStartText = "Data Variation Id";
        /// <summary>
        /// Line index where an optional "Data Variation Id" line sits.
        /// </summary>
        private const int VariationIdIndex = 3;
        protected abstract string ParseTitle(string title);
        protected abstract string ParseStartTime(string startTime);
        protected abstract string ParseDuration(string duration);
        protected abstract string ParseVariation(string variation);
        protected abstract string ParseDetailLinksParts(string leadingText, string source, string linkUrl);
        protected abstract string ParseLogsHeader(string logs);
        protected abstract string ParseLogsRow(string logsHeader, string logs);

        public string Convert(string defectDescription)
        {
            // Null or empty input gives an empty string. Text with no '|' is returned unchanged,
            // so only descriptions that contain a pipe are reformatted.
            if (string.IsNullOrEmpty(defectDescription))
                return string.Empty;
            if (!defectDescription.Contains("|"))
                return defectDescription;

            var stringBuilder = new StringBuilder();
            var processedDescription = PreprocessDescription(defectDescription);
            var processedParts = SplitToLines(processedDescription);
            
            stringBuilder.Append(GetHeader() ?? string.Empty);
            
            for (var i = 0; i < processedParts.Count; i++)
            {
                var part = processedParts[i] switch
                {
                    _ when i == 0 => ParseTitle(processedParts[i]),
                    _ when i == 1 => ParseStartTime(processedParts[i]),
                    _ when i == 2 => ParseDuration(processedParts[i]),
                    _ when i == 3 => string.IsNullOrWhiteSpace(processedParts[i]) ? null : ParseVariation(processedParts[i]),
                    _ when i == 4 => ParseDetailsLink(processedParts[i]),
                    _ when i == 6 => ParseLogsHeader(processedParts[i]),
                    _ when i == 7 => ParseHeaderSeparator(processedParts[i]),
                    _ => string.IsNullOrWhiteSpace(processedParts[i]) || processedParts.Count <= 6 ? null : ParseLogsRow(processedParts[6], processedParts[i]),
                };
                // Null results are dropped, so skipped roles leave no text behind.
                if (part != null)
                    stringBuilder.Append(part);
            }
            stringBuilder.Append(GetFooter() ?? string.Empty);
            return stringBuilder.ToString();
        }

        private List<string> SplitToLines(string processedDescription)
        {
            // Handles both CRLF and LF endings and keeps empty entries, so blank lines still hold
            // their positions.
            var lines = new List<string>(processedDescription.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            var isVarPresent = lines.Count > VariationIdIndex && lines[VariationIdIndex].StartsWith(VariationStartText);
            
            if (!isVarPresent && lines.Count >= VariationIdIndex)
                lines.Insert(VariationIdIndex, null);

            return lines;
        }

        protected virtual string PreprocessDescription(string description) { return description; }
        protected virtual string GetHeader() { return string.Empty; }
        protected virtual string GetFooter() { return string.Empty; }
        protected virtual string ParseHeaderSeparator(string logHeader) => null;

        /// <summary>
        /// A line that does not match the pattern is returned as is, not passed to
        /// ParseDetailLinksParts.
        /// </summary>
        private string ParseDetailsLink(string detailsLink)
        {
            var match = Regex.Match(detailsLink, DetailsLinkRegex);
            if (!match.Success)
            {
                return detailsLink;
            }

            var leadingText = match.Groups[1].Value;
            var source = match.Groups[2].Value;
            var linkUrl = match.Groups[3].Value;

            return ParseDetailLinksParts(leadingText, source, linkUrl);
        }
    }
}
