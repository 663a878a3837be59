/*
 * Relative Windows-style paths that use backslashes: one storage folder and one default taxonomy
 * JSON file.
 */
namespace UiPath.IntelligentOCR.Activities
{
    public static class HardCodedPaths
    {
        public const string PositionBasedExtractionOriginalFilesStoragePath = ".local\\PositionData";
        public const string DefaultTaxonomyFilePath = @"DocumentProcessing\taxonomy.json";
    }
}
