/*
 * Copies matching records from a directory's Robot*.log files into one writer. FilterLogs hands
 * each file to WriteFilteredRecords, which reads it line by line. A line that matches the header
 * pattern starts a record and decides whether that record is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UiPath.CommandLine
{
    public static class LogFilter
    {
        private static readonly Regex FirstLineRegex = new(@"([0-9]+-[0-9]+-[0-9]+T[0-9]+:[0-9]+:[0-9]+.*) => \[(.*)\] \[(.*)\] \[(.*)\]", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        public static void FilterLogs(string logsDirectory, StreamWriter outputStream, List<string> logLevels, DateTime startTime, DateTime endTime)
        {
            // Files are processed in descending file-name order, all appended to the same writer.
            Directory.GetFiles(logsDirectory, "Robot*.log").OrderByDescending(file => Path.GetFileName(file)).ToList()
                .ForEach(file => WriteFilteredRecords(outputStream, file, logLevels, startTime, endTime));
        }

        static void WriteFilteredRecords(StreamWriter outputStream, string file, List<string> logLevels, DateTime startTime, DateTime endTime)
        {
            // ReadWrite sharing lets files still held open for writing be read.
            using var reader = new StreamReader(file, new FileStreamOptions { Share = FileShare.ReadWrite });
            // True when the list is empty, meaning every level passes.
            bool shouldFilterByLogLevel = logLevels.Count == 0;
            string firstLine = null;
            bool printRecords = false;

            while ((firstLine = reader.ReadLine()) != null)
            {
                var match = FirstLineRegex.Match(firstLine);
                if (match.Success)
                {
                    var timestamp = DateTime.Parse(match.Groups[1].Value);
                    // Levels are trimmed and upper-cased, so list entries must be upper-case to
                    // match.
                    var level = match.Groups[2].Value.Trim().ToUpper();
                    // Bounds are exclusive: a record stamped exactly at startTime or endTime is
                    // dropped.
                    var isWithinTimestampRange = startTime < timestamp && timestamp < endTime;
                    var isWithinLevelRange = shouldFilterByLogLevel || logLevels.Contains(level);
                    printRecords = isWithinTimestampRange && isWithinLevelRange;
                }

                // Non-header lines inherit the last header's decision; lines before any header are
                // skipped.
                if(printRecords) outputStream.WriteLine(firstLine);
            }
        }

    }
}
