/*
 * Holds the shared literals for project migration: size limits, timeouts, file names, extensions,
 * prefixes, format strings and email subjects.
 */
namespace UiPath.TestManagementHub.ProjectMigration;

public static class ProjectMigrationConstants
{
    /// <summary>
    /// One mebibyte, 1024 × 1024 bytes.
    /// </summary>
    public const int Mb = 1048576;
    public const string ReadmeFileName = "readme.txt";
    public const int InterceptorOrderNo = 5;
    public const string SchemaMimeType = "application/zip";
    /// <summary>
    /// {0} is the schema version, so version 3 gives "tm_import_schema_version_3.zip".
    /// </summary>
    public const string SchemaFileNameTemplate = "tm_import_schema_version_{0}.zip";
    public const int QueryLogsPageSize = 1000;
    /// <summary>
    /// 1440 minutes is 24 hours.
    /// </summary>
    public const int UploadingJobTimeoutInMins = 1440;

    public const string TestManagerPackageExtension = ".tmh";
    public const string TestManagerSummaryExtension = ".txt";
    public const string TestManagerImportAttachmentFolder = "Import";
    public const string TestManagerExportAttachmentFolder = "Export";
    public const string TestManagerObjectMigrationLogFileName = "Object_migration_logs";
    public const string TestManagerMigrationStepLogLogFileName = "Migration_step_logs";
    public const string TestManagerLogFileExtension = ".csv";
    public const string TestManagerZipFileExtension = ".zip";
    public const string TestManagerDirectoryPrefix = "TMH-";
    public const string TestManagerObjectIdDelimiter = ":";
    public const string TestManagerProjectMigrationImportPrefix = "PMI-";
    public const string TestManagerDateTimeFormat = "yyyy_MM_dd_HH_mm_ss";
    public const string TestManagerDateTimeFormatWithMilliseconds = "yyyy_MM_dd_HH_mm_ss_ffff";
    public const string TestManagerPublisherName = "Test Manager - Export Project Service";
    /// <summary>
    /// Equal to 5 × Mb.
    /// </summary>
    public const long MaxRequestBody = 5242880; //5 MB

    public const int ShortCacheExpiryInSeconds = 60;

    /// <summary>
    /// Fields are base name, part index and extension, so "pkg", 2, "tmh" gives "pkg.part_2.tmh".
    /// </summary>
    public const string ChunkFileNameFormat = "{0}.part_{1}.{2}";
    public const string MissingChunksError = "Can not build the original project package. Chunks missing.";

    /// <summary>
    /// Subjects for the notification sent when an export succeeds or fails.
    /// </summary>
    public const string ExportSuccessEmailSubject = "UiPath Test Manager - Project export completed";
    public const string ExportFailureEmailSubject = "UiPath Test Manager - Project export failed";
}
