/*
 * Helpers for reading a test report from JSON, naming report files and mapping a format name to a
 * ConversionType.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.CommandLine.Core.Models.Reporting;

namespace UiPath.CommandLine.Core.Utils
{
    public static class ReportUtil
    {
        /// <summary>
        /// Every character that is invalid in a file name on the current platform becomes "_". For
        /// example "Set:1/2" on Windows gives "Set_1_2", and two invalid characters in a row give
        /// two underscores.
        /// </summary>
        public static string BuildDefaultReportName(string testSetDescriptorName)
        {
            return ReplaceInvalidChars(testSetDescriptorName);
        }

        public static UiPathTestReport DeserializeReport(string jsonPath)
        {
            UiPathTestReport report;
            // Disposing the JsonTextReader also closes the file opened by File.OpenText, since the
            // reader closes its input by default.
            using (var jsonReader = new JsonTextReader(File.OpenText(jsonPath)))
            {
                // The file is parsed into a JObject first and then turned back into a string that
                // is deserialized as UiPathTestReport. A file that is not a JSON object fails at
                // this step.
                var jObject = JObject.Load(jsonReader);
                report = JsonConvert.DeserializeObject<UiPathTestReport>(jObject.ToString());
            }

            return report;
        }

        public static async Task<ConversionType> GetType(string type)
        {
            // Matching ignores case, so "JUnit" and "JUNIT" both map to Junit. Any other text maps
            // to BadType instead of throwing.
            return type.ToLowerInvariant() switch
            {
                "junit" => ConversionType.Junit,
                "uipath" => ConversionType.Uipath,
                _ => ConversionType.BadType
            };
        }

        private static string ReplaceInvalidChars(string filename)
        {
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }
    }
}
