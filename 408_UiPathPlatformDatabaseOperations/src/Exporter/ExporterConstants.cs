/*
 * Constants shared by export and import code, such as ExternalFilePrefix.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter
{
    public static class ExporterConstants
    {
        public const string ExternalFilePrefix = "##EXTERNAL##";

        public const int BufferSize = 4096;
    }
}
