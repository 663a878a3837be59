/*
 * Carries the outcome of an export step that either kept data inline as a string or pointed to an
 * external ExportFile. The private constructors and the two factory methods keep IsInline
 * consistent with which property is set.
 */
using UiPath.DatabaseOperations.DataMigration.Metadata;

namespace UiPath.DatabaseOperations.DataMigration.Exporter
{
    internal sealed class InlineResult
    {
        public bool IsInline { get; }

        public ExportFile? ExportFile { get; }
        public string? InlineData { get; }
        private InlineResult(string? inlineData)
        {
            IsInline = true;
            InlineData = inlineData;
            ExportFile = null;
        }

        private InlineResult(ExportFile? exportFile)
        {
            IsInline = false;
            InlineData = null;
            ExportFile = exportFile;
        }

        public static InlineResult Inline(string? inlineData)
        {
            return new InlineResult(inlineData);
        }
        public static InlineResult External(ExportFile? exportFile)
        {
            return new InlineResult(exportFile);
        }
    }
}
