namespace UiPath.DatabaseOperations.DataMigration.Exporter;

/// <summary>
/// Global define values used throughout the tool.
/// </summary>
public static class ExporterConstants
{
    /// <summary>
    /// Replacement string allowing the data reader to replace the content of the column 
    /// with the bytes of the external file rather than the bytes of this replacement string
    /// as this string is only used as a placeholder for us to be able to use the value of 
    /// this column for data updates in the external file importer
    /// </summary>
    public const string ExternalFilePrefix = "##EXTERNAL##";

    /// <summary>
    /// Buffer size for external blobs. Although it looks low, requests are done in parallel so the number
    /// doesn't matter as much as the number of parallel I/O operations taking place. A higher number of
    /// parallel operations can simply reduce performance if the number if I/O operations per second is already
    /// at max; the number here also helps us determine the number of records we want to process in each batch.
    /// I.e. if we have a page size of 1000 records, a buffer size of 4096, and each record has at least an external
    /// column bigger than 4096 bytes, then our result file will have at least 1000 external files.
    /// </summary>
    public const int BufferSize = 4096;  // 4 KiB
}
