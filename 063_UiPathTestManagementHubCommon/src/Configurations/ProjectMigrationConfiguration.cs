/*
 * Holds the limits and timings for project migration, export, import and purge work as integer
 * properties that Newtonsoft.Json reads from and writes to configuration JSON. Each property is
 * tied to a private constant through its [DefaultValue] attribute and has an initializer with the
 * same value, so a new instance and a JSON object missing a key both end up with the default. When
 * serializing, DefaultValueHandling.Ignore leaves out any property still at its default, so only
 * overridden settings are written. IsEmptyOrDefault compares every property with its constant and
 * reports whether anything has been overridden.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    public class ProjectMigrationConfiguration
    {
        /// <summary>
        /// These constants feed both the [DefaultValue] attributes and IsEmptyOrDefault. Each must
        /// equal the literal initializer of its property. Otherwise a newly created instance would
        /// report itself as overridden, and serialization would write the value instead of leaving
        /// it out.
        /// </summary>
        private const int ProjectMigrationAttachmentMaxSizeMBDefaultValue = 4;
        private const int ProjectMigrationJobMaxRetryCountDefaultValue = 5;
        private const int MaxRunningProjectMigrationJobCountDefaultValue = 10;
        private const int MaxRunningPurgeJobCountDefaultValue = 10;
        private const int MigrationServiceTimeoutInSecondsDefaultValue = 60;
        private const int PurgeTempDataServiceTimeoutInSecondsDefaultValue = 60;
        private const int PurgeExpiredAttachmentsServiceTimeoutInSecondsDefaultValue = 600;
        private const int MigrationServiceStartDurationInSecondsDefaultValue = 60;
        private const int PurgeTempDataServiceStartDurationInSecondsDefaultValue = 60;
        private const int PurgeExpiredAttachmentsServiceStartDurationInSecondsDefaultValue = 60;
        private const int MigrationServiceRescheduleDurationInSecondsDefaultValue = 120;
        private const int PurgeServiceRescheduleDurationInSecondsDefaultValue = 3600;
        private const int PurgeExpiredAttachmentsServiceRescheduleDurationInSecondsDefaultValue = 3600;
        private const int ImportHandlerTimeoutInMinutesDefaultValue = 2880;
        private const int ExportHandlerTimeoutInMinutesDefaultValue = 2880;
        private const int PurgeHandlerTimeoutInSecondsDefaultValue = 3600;
        private const int ImportHandlerStartDurationInSecondsDefaultValue = 30;
        private const int ExportHandlerStartDurationInSecondsDefaultValue = 30;
        private const int PurgeHandlerStartDurationInSecondsDefaultValue = 60;
        private const int AbsoluteExpirationInMinutesDefaultValue = 5;
        private const int CacheSlidingExpirationInMinutesDefaultValue = 5;
        private const int ProjectExportOutputBatchSizeDefaultValue = 500;
        private const int ProjectExportPackageExpiryInDaysDefaultValue = 7;
        private const int BackgroundTaskTimeoutDeltaInMinutesDefaultValue = 5;

        /// <summary>
        /// Chains one equality test per property, 24 in all. A single changed value, such as
        /// MaxRunningPurgeJobCount = 11, makes the whole result false. A new property needs its own
        /// clause here, or overriding it would still leave the object looking default. A value set
        /// explicitly to its default still counts as default, since only values are compared.
        /// </summary>
        public bool IsEmptyOrDefault() => CacheSlidingExpirationInMinutes == CacheSlidingExpirationInMinutesDefaultValue &&
                                          AbsoluteExpirationInMinutes == AbsoluteExpirationInMinutesDefaultValue &&
                                          ProjectMigrationJobMaxRetryCount == ProjectMigrationJobMaxRetryCountDefaultValue &&
                                          MaxRunningProjectMigrationJobCount ==
                                          MaxRunningProjectMigrationJobCountDefaultValue &&
                                          MaxRunningPurgeJobCount == MaxRunningPurgeJobCountDefaultValue &&
                                          MigrationServiceTimeoutInSeconds ==
                                          MigrationServiceTimeoutInSecondsDefaultValue &&
                                          PurgeTempDataServiceTimeoutInSeconds ==
                                          PurgeTempDataServiceTimeoutInSecondsDefaultValue &&
                                          MigrationServiceStartDurationInSeconds ==
                                          MigrationServiceStartDurationInSecondsDefaultValue &&
                                          PurgeTempDataServiceStartDurationInSeconds ==
                                          PurgeTempDataServiceStartDurationInSecondsDefaultValue &&
                                          MigrationServiceRescheduleDurationInSeconds ==
                                          MigrationServiceRescheduleDurationInSecondsDefaultValue &&
                                          PurgeServiceRescheduleDurationInSeconds ==
                                          PurgeServiceRescheduleDurationInSecondsDefaultValue &&
                                          ImportHandlerTimeoutInMinutes == ImportHandlerTimeoutInMinutesDefaultValue &&
                                          PurgeHandlerTimeoutInSeconds == PurgeHandlerTimeoutInSecondsDefaultValue &&
                                          ImportHandlerStartDurationInSeconds ==
                                          ImportHandlerStartDurationInSecondsDefaultValue &&
                                          PurgeHandlerStartDurationInSeconds ==
                                          PurgeHandlerStartDurationInSecondsDefaultValue &&
                                          ProjectMigrationAttachmentMaxSizeInMB ==
                                          ProjectMigrationAttachmentMaxSizeMBDefaultValue &&
                                          ExportHandlerTimeoutInMinutes == ExportHandlerTimeoutInMinutesDefaultValue &&
                                          ProjectExportPackageExpiryInDays ==
                                          ProjectExportPackageExpiryInDaysDefaultValue &&
                                          ProjectExportOutputBatchSize == ProjectExportOutputBatchSizeDefaultValue &&
                                          ExportHandlerStartDurationInSeconds ==
                                          ExportHandlerStartDurationInSecondsDefaultValue &&
                                          PurgeExpiredAttachmentsServiceRescheduleDurationInSeconds ==
                                          PurgeExpiredAttachmentsServiceRescheduleDurationInSecondsDefaultValue &&
                                          PurgeExpiredAttachmentsServiceStartDurationInSeconds ==
                                          PurgeExpiredAttachmentsServiceStartDurationInSecondsDefaultValue &&
                                          PurgeExpiredAttachmentsServiceTimeoutInSeconds ==
                                          PurgeExpiredAttachmentsServiceTimeoutInSecondsDefaultValue &&
                                          BackgroundTaskTimeoutDeltaInMinutes ==
                                          BackgroundTaskTimeoutDeltaInMinutesDefaultValue;
        
        /// <summary>
        /// Five minutes. Like every property here, it is checked in IsEmptyOrDefault and left out
        /// of serialized JSON while it stays at 5.
        /// </summary>
        [DefaultValue(BackgroundTaskTimeoutDeltaInMinutesDefaultValue)]
        [JsonProperty("BackgroundTaskTimeoutDeltaInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int BackgroundTaskTimeoutDeltaInMinutes { get; set; } = 5;
        
        /// <summary>
        /// 3600 seconds. Units differ across this class: seconds for the service and purge-handler
        /// settings, minutes for the import and export handler timeouts and the cache expirations,
        /// and days for export package expiry. A value must be converted to the unit in the
        /// property name before it is set.
        /// </summary>
        [DefaultValue(PurgeExpiredAttachmentsServiceRescheduleDurationInSecondsDefaultValue)]
        [JsonProperty("PurgeExpiredAttachmentsServiceRescheduleDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeExpiredAttachmentsServiceRescheduleDurationInSeconds { get; set; } = 3600; // 1 hour
        
        /// <summary>
        /// Defaults to a 60-second start delay, the same as the other service start durations. JSON
        /// that sets it to 60 behaves the same as JSON that omits it.
        /// </summary>
        [DefaultValue(PurgeExpiredAttachmentsServiceStartDurationInSecondsDefaultValue)]
        [JsonProperty("PurgeExpiredAttachmentsServiceStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeExpiredAttachmentsServiceStartDurationInSeconds { get; set; } = 60;
        
        /// <summary>
        /// Ten times the 60-second defaults of the migration and temp-data service timeouts.
        /// </summary>
        [DefaultValue(PurgeExpiredAttachmentsServiceTimeoutInSecondsDefaultValue)]
        [JsonProperty("PurgeExpiredAttachmentsServiceTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeExpiredAttachmentsServiceTimeoutInSeconds { get; set; } = 600; // 10 minutes
        
        /// <summary>
        /// Seven days, which is 168 hours.
        /// </summary>
        [DefaultValue(ProjectExportPackageExpiryInDaysDefaultValue)]
        [JsonProperty("ProjectExportPackageExpiryInDays", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ProjectExportPackageExpiryInDays { get; set; } = 7;

        /// <summary>
        /// A count rather than a time span, 500 by default.
        /// </summary>
        [DefaultValue(ProjectExportOutputBatchSizeDefaultValue)]
        [JsonProperty("ProjectExportOutputBatchSize", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ProjectExportOutputBatchSize { get; set; } = 500;

        /// <summary>
        /// Both cache expirations default to 5 minutes and are stored in minutes.
        /// </summary>
        [DefaultValue(CacheSlidingExpirationInMinutesDefaultValue)]
        [JsonProperty("CacheSlidingExpirationInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int CacheSlidingExpirationInMinutes { get; set; } = 5;

        /// <summary>
        /// A value of 0 is written to JSON, because it differs from the default of 5.
        /// </summary>
        [DefaultValue(AbsoluteExpirationInMinutesDefaultValue)]
        [JsonProperty("AbsoluteExpirationInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int AbsoluteExpirationInMinutes { get; set; } = 5;

        /// <summary>
        /// Defaults to 5. Any other value, including 0, is serialized and makes IsEmptyOrDefault
        /// false.
        /// </summary>
        [DefaultValue(ProjectMigrationJobMaxRetryCountDefaultValue)]
        [JsonProperty("ProjectMigrationJobMaxRetryCount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ProjectMigrationJobMaxRetryCount { get; set; } = 5;

        /// <summary>
        /// Caps of 10 migration jobs and, below, 10 purge jobs by default. The two are set
        /// independently of each other.
        /// </summary>
        [DefaultValue(MaxRunningProjectMigrationJobCountDefaultValue)]
        [JsonProperty("MaxRunningProjectMigrationJobCount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxRunningProjectMigrationJobCount { get; set; } = 10;

        [DefaultValue(MaxRunningPurgeJobCountDefaultValue)]
        [JsonProperty("MaxRunningPurgeJobCount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxRunningPurgeJobCount { get; set; } = 10;

        /// <summary>
        /// One minute. The setter accepts any int, so zero or negative values are stored as given.
        /// </summary>
        [DefaultValue(MigrationServiceTimeoutInSecondsDefaultValue)]
        [JsonProperty("MigrationServiceTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MigrationServiceTimeoutInSeconds { get; set; } = 60; // should be in seconds

        /// <summary>
        /// Has the same one-minute default as MigrationServiceTimeoutInSeconds but is set on its
        /// own, so changing one leaves the other at 60.
        /// </summary>
        [DefaultValue(PurgeTempDataServiceTimeoutInSecondsDefaultValue)]
        [JsonProperty("PurgeTempDataServiceTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeTempDataServiceTimeoutInSeconds { get; set; } = 60; // should be in seconds

        /// <summary>
        /// The start delays for the migration and temp-data services both default to 60 seconds.
        /// </summary>
        [DefaultValue(MigrationServiceStartDurationInSecondsDefaultValue)]
        [JsonProperty("MigrationServiceStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MigrationServiceStartDurationInSeconds { get; set; } = 60; // should be in seconds

        [DefaultValue(PurgeTempDataServiceStartDurationInSecondsDefaultValue)]
        [JsonProperty("PurgeTempDataServiceStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeTempDataServiceStartDurationInSeconds { get; set; } = 60; // should be in seconds

        /// <summary>
        /// 120 seconds, or two minutes, which is twice the migration service start delay.
        /// </summary>
        [DefaultValue(MigrationServiceRescheduleDurationInSecondsDefaultValue)]
        [JsonProperty("MigrationServiceRescheduleDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MigrationServiceRescheduleDurationInSeconds { get; set; } = 120; // should be in seconds

        /// <summary>
        /// 3600 seconds is one hour.
        /// </summary>
        [DefaultValue(PurgeServiceRescheduleDurationInSecondsDefaultValue)]
        [JsonProperty("PurgeServiceRescheduleDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeServiceRescheduleDurationInSeconds { get; set; } = 3600; // should be in seconds

        /// <summary>
        /// 2880 minutes is 48 hours, or two days. The import and export handler timeouts are in
        /// minutes, while the purge handler timeout below is in seconds.
        /// </summary>
        [DefaultValue(ImportHandlerTimeoutInMinutesDefaultValue)]
        [JsonProperty("ImportHandlerTimeoutInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ImportHandlerTimeoutInMinutes { get; set; } = 2880; // should be in minutes

        [DefaultValue(ExportHandlerTimeoutInMinutesDefaultValue)]
        [JsonProperty("ExportHandlerTimeoutInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ExportHandlerTimeoutInMinutes { get; set; } = 2880; // should be in minutes

        /// <summary>
        /// 3600 seconds, or one hour, which is much shorter than the two-day import and export
        /// handler timeouts.
        /// </summary>
        [DefaultValue(PurgeHandlerTimeoutInSecondsDefaultValue)]
        [JsonProperty("PurgeHandlerTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeHandlerTimeoutInSeconds { get; set; } = 3600; // should be in seconds

        /// <summary>
        /// The import and export handlers default to a 30-second start, half the 60 seconds used by
        /// the purge handler.
        /// </summary>
        [DefaultValue(ImportHandlerStartDurationInSecondsDefaultValue)]
        [JsonProperty("ImportHandlerStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ImportHandlerStartDurationInSeconds { get; set; } = 30; // should be in seconds

        [DefaultValue(ExportHandlerStartDurationInSecondsDefaultValue)]
        [JsonProperty("ExportHandlerStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ExportHandlerStartDurationInSeconds { get; set; } = 30; // should be in seconds

        /// <summary>
        /// 60 seconds, the same as the purge-expired-attachments service start delay.
        /// </summary>
        [DefaultValue(PurgeHandlerStartDurationInSecondsDefaultValue)]
        [JsonProperty("PurgeHandlerStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurgeHandlerStartDurationInSeconds { get; set; } = 60; // should be in seconds

        /// <summary>
        /// Size limit in megabytes, default 4. As a plain int it holds whole megabytes only, so a
        /// limit such as 4.5 MB cannot be expressed.
        /// </summary>
        [DefaultValue(ProjectMigrationAttachmentMaxSizeMBDefaultValue)]
        [JsonProperty("ProjectMigrationAttachmentMaxSizeInMB", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ProjectMigrationAttachmentMaxSizeInMB { get; set; } = 4;
    }
}
