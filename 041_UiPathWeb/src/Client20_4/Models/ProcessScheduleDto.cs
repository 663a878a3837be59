/*
 * Describes a process schedule as a JSON model with PascalCase keys. Three extension classes
 * convert its job priority, runtime type and stop strategy enums to and from wire strings. The
 * constructor does not check any argument; the checks run only when Validate is called. Validate
 * requires Name and TimeZoneId to be non-null and keeps three queue-activation numbers within 1 to
 * 10000. In each ToSerializedValue/Parse pair, the string produced for a member is exactly the one
 * its parser accepts back, and anything unmatched becomes null.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class ProcessScheduleDto
    {
        public ProcessScheduleDto()
        {
        }

        /// <summary>
        /// name and timeZoneId come first with no default, while every later argument is optional
        /// and defaults to null. Passing null for either still builds the object, because the
        /// requirement is only checked in Validate.
        /// </summary>
        public ProcessScheduleDto(string name, string timeZoneId, bool? enabled = default(bool?), long? releaseId = default(long?), string releaseKey = default(string), string releaseName = default(string), string packageName = default(string), string environmentName = default(string), string environmentId = default(string), ProcessScheduleDtoJobPriority? jobPriority = default(ProcessScheduleDtoJobPriority?), ProcessScheduleDtoRuntimeType? runtimeType = default(ProcessScheduleDtoRuntimeType?), string startProcessCron = default(string), string startProcessCronDetails = default(string), string startProcessCronSummary = default(string), DateTime? startProcessNextOccurrence = default(DateTime?), int? startStrategy = default(int?), IList<RobotExecutorDto> executorRobots = default(IList<RobotExecutorDto>), string stopProcessExpression = default(string), ProcessScheduleDtoStopStrategy? stopStrategy = default(ProcessScheduleDtoStopStrategy?), string externalJobKey = default(string), string timeZoneIana = default(string), bool? useCalendar = default(bool?), long? calendarId = default(long?), string calendarName = default(string), DateTime? stopProcessDate = default(DateTime?), string inputArguments = default(string), long? queueDefinitionId = default(long?), string queueDefinitionName = default(string), long? itemsActivationThreshold = default(long?), long? itemsPerJobActivationTarget = default(long?), int? maxJobsForActivation = default(int?), long? id = default(long?))
        {
            Enabled = enabled;
            Name = name;
            ReleaseId = releaseId;
            ReleaseKey = releaseKey;
            ReleaseName = releaseName;
            PackageName = packageName;
            EnvironmentName = environmentName;
            EnvironmentId = environmentId;
            JobPriority = jobPriority;
            RuntimeType = runtimeType;
            StartProcessCron = startProcessCron;
            StartProcessCronDetails = startProcessCronDetails;
            StartProcessCronSummary = startProcessCronSummary;
            StartProcessNextOccurrence = startProcessNextOccurrence;
            StartStrategy = startStrategy;
            // The list reference is stored as given, so later changes the caller makes to that
            // list are visible through ExecutorRobots.
            ExecutorRobots = executorRobots;
            StopProcessExpression = stopProcessExpression;
            StopStrategy = stopStrategy;
            ExternalJobKey = externalJobKey;
            TimeZoneId = timeZoneId;
            TimeZoneIana = timeZoneIana;
            UseCalendar = useCalendar;
            CalendarId = calendarId;
            CalendarName = calendarName;
            StopProcessDate = stopProcessDate;
            InputArguments = inputArguments;
            QueueDefinitionId = queueDefinitionId;
            QueueDefinitionName = queueDefinitionName;
            ItemsActivationThreshold = itemsActivationThreshold;
            ItemsPerJobActivationTarget = itemsPerJobActivationTarget;
            MaxJobsForActivation = maxJobsForActivation;
            Id = id;
        }

        [JsonProperty(PropertyName = "Enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "ReleaseId")]
        public long? ReleaseId { get; set; }

        [JsonProperty(PropertyName = "ReleaseKey")]
        public string ReleaseKey { get; set; }

        [JsonProperty(PropertyName = "ReleaseName")]
        public string ReleaseName { get; set; }

        [JsonProperty(PropertyName = "PackageName")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "EnvironmentName")]
        public string EnvironmentName { get; set; }

        [JsonProperty(PropertyName = "EnvironmentId")]
        public string EnvironmentId { get; set; }

        [JsonProperty(PropertyName = "JobPriority")]
        public ProcessScheduleDtoJobPriority? JobPriority { get; set; }

        [JsonProperty(PropertyName = "RuntimeType")]
        public ProcessScheduleDtoRuntimeType? RuntimeType { get; set; }

        [JsonProperty(PropertyName = "StartProcessCron")]
        public string StartProcessCron { get; set; }

        [JsonProperty(PropertyName = "StartProcessCronDetails")]
        public string StartProcessCronDetails { get; set; }

        [JsonProperty(PropertyName = "StartProcessCronSummary")]
        public string StartProcessCronSummary { get; set; }

        [JsonProperty(PropertyName = "StartProcessNextOccurrence")]
        public System.DateTime? StartProcessNextOccurrence { get; set; }

        /// <summary>
        /// StartStrategy is a plain int? rather than an enum, so it is sent as a number and none of
        /// the extension classes below converts it.
        /// </summary>
        [JsonProperty(PropertyName = "StartStrategy")]
        public int? StartStrategy { get; set; }

        [JsonProperty(PropertyName = "ExecutorRobots")]
        public IList<RobotExecutorDto> ExecutorRobots { get; set; }

        [JsonProperty(PropertyName = "StopProcessExpression")]
        public string StopProcessExpression { get; set; }

        [JsonProperty(PropertyName = "StopStrategy")]
        public ProcessScheduleDtoStopStrategy? StopStrategy { get; set; }

        [JsonProperty(PropertyName = "ExternalJobKey")]
        public string ExternalJobKey { get; set; }

        /// <summary>
        /// This is one of the two properties Validate requires to be non-null; TimeZoneIana, next
        /// to it, has no check.
        /// </summary>
        [JsonProperty(PropertyName = "TimeZoneId")]
        public string TimeZoneId { get; set; }

        [JsonProperty(PropertyName = "TimeZoneIana")]
        public string TimeZoneIana { get; set; }

        /// <summary>
        /// Still mapped by JsonProperty, so a value set here is serialized like any other property.
        /// The Obsolete attribute only marks it for callers and changes nothing at runtime.
        /// </summary>
        [JsonProperty(PropertyName = "UseCalendar")]
        [Obsolete("This property is deprecated. Please do not use it any longer.")]
        public bool? UseCalendar { get; set; }

        [JsonProperty(PropertyName = "CalendarId")]
        public long? CalendarId { get; set; }

        [JsonProperty(PropertyName = "CalendarName")]
        public string CalendarName { get; set; }

        [JsonProperty(PropertyName = "StopProcessDate")]
        public System.DateTime? StopProcessDate { get; set; }

        [JsonProperty(PropertyName = "InputArguments")]
        public string InputArguments { get; set; }

        [JsonProperty(PropertyName = "QueueDefinitionId")]
        public long? QueueDefinitionId { get; set; }

        [JsonProperty(PropertyName = "QueueDefinitionName")]
        public string QueueDefinitionName { get; set; }

        /// <summary>
        /// Validate holds this property and the next two to the inclusive range 1 to 10000 when
        /// they have a value; null is allowed.
        /// </summary>
        [JsonProperty(PropertyName = "ItemsActivationThreshold")]
        public long? ItemsActivationThreshold { get; set; }

        [JsonProperty(PropertyName = "ItemsPerJobActivationTarget")]
        public long? ItemsPerJobActivationTarget { get; set; }

        [JsonProperty(PropertyName = "MaxJobsForActivation")]
        public int? MaxJobsForActivation { get; set; }

        /// <summary>
        /// Id is optional and unchecked, so a schedule can be sent with or without it.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }

        /// <summary>
        /// The checks run in a fixed order and the first failure throws, so each call reports only
        /// one problem. With both Name and TimeZoneId null, the exception names Name. When every
        /// check passes, the method simply returns.
        /// </summary>
        public virtual void Validate()
        {
            if (this.Name == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Name");
            }
            if (this.TimeZoneId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TimeZoneId");
            }
            // The comparison is lifted over long?, so a null value compares false against both
            // bounds and skips the range check. A value of 0 fails the minimum check below, 10001
            // fails this one, and 1 and 10000 pass.
            if (this.ItemsActivationThreshold > 10000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "ItemsActivationThreshold", 10000);
            }
            if (this.ItemsActivationThreshold < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ItemsActivationThreshold", 1);
            }
            // Same inclusive bounds as ItemsActivationThreshold, checked only after that property
            // has passed.
            if (this.ItemsPerJobActivationTarget > 10000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "ItemsPerJobActivationTarget", 10000);
            }
            if (this.ItemsPerJobActivationTarget < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ItemsPerJobActivationTarget", 1);
            }
            // Same inclusive 1 to 10000 bounds, here over int?. A MaxJobsForActivation of 10000
            // passes and 10001 throws InclusiveMaximum.
            if (this.MaxJobsForActivation > 10000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "MaxJobsForActivation", 10000);
            }
            if (this.MaxJobsForActivation < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "MaxJobsForActivation", 1);
            }
        }
    }
    /// <summary>
    /// Converts the three job priority members to strings spelled like the members, and parses
    /// those strings back.
    /// </summary>
    internal static class ProcessScheduleDtoJobPriorityEnumExtension
    {
        internal static string ToSerializedValue(this ProcessScheduleDtoJobPriority? value)
        {
            // Null is returned directly, so .Value is never read on an empty nullable.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessScheduleDtoJobPriority value)
        {
            switch (value)
            {
                case ProcessScheduleDtoJobPriority.Low:
                    return "Low";
                case ProcessScheduleDtoJobPriority.Normal:
                    return "Normal";
                case ProcessScheduleDtoJobPriority.High:
                    return "High";
            }
            // Only an undefined value, such as 99 cast to ProcessScheduleDtoJobPriority, reaches
            // this line and gives null.
            return null;
        }

        /// <summary>
        /// Comparison is ordinal and case-sensitive: "High" parses, while "high" and null return
        /// null.
        /// </summary>
        internal static ProcessScheduleDtoJobPriority? ParseProcessScheduleDtoJobPriority(this string value)
        {
            switch (value)
            {
                case "Low":
                    return ProcessScheduleDtoJobPriority.Low;
                case "Normal":
                    return ProcessScheduleDtoJobPriority.Normal;
                case "High":
                    return ProcessScheduleDtoJobPriority.High;
            }
            return null;
        }
    }
    /// <summary>
    /// Maps nine runtime type members to identically spelled strings. A new member needs a case in
    /// both methods; otherwise it serializes to null and cannot be parsed back.
    /// </summary>
    internal static class ProcessScheduleDtoRuntimeTypeEnumExtension
    {
        internal static string ToSerializedValue(this ProcessScheduleDtoRuntimeType? value)
        {
            // A null nullable goes straight to null, and any other value is handed to the
            // non-nullable overload below.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessScheduleDtoRuntimeType value)
        {
            switch (value)
            {
                case ProcessScheduleDtoRuntimeType.NonProduction:
                    return "NonProduction";
                case ProcessScheduleDtoRuntimeType.Attended:
                    return "Attended";
                case ProcessScheduleDtoRuntimeType.Unattended:
                    return "Unattended";
                case ProcessScheduleDtoRuntimeType.Studio:
                    return "Studio";
                case ProcessScheduleDtoRuntimeType.Development:
                    return "Development";
                case ProcessScheduleDtoRuntimeType.StudioX:
                    return "StudioX";
                case ProcessScheduleDtoRuntimeType.Headless:
                    return "Headless";
                case ProcessScheduleDtoRuntimeType.StudioPro:
                    return "StudioPro";
                case ProcessScheduleDtoRuntimeType.TestAutomation:
                    return "TestAutomation";
            }
            // Fallback for values outside the nine cases.
            return null;
        }

        /// <summary>
        /// An unknown or differently cased string, such as "studiox", returns null rather than
        /// throwing, so callers must treat null as unrecognized.
        /// </summary>
        internal static ProcessScheduleDtoRuntimeType? ParseProcessScheduleDtoRuntimeType(this string value)
        {
            switch (value)
            {
                case "NonProduction":
                    return ProcessScheduleDtoRuntimeType.NonProduction;
                case "Attended":
                    return ProcessScheduleDtoRuntimeType.Attended;
                case "Unattended":
                    return ProcessScheduleDtoRuntimeType.Unattended;
                case "Studio":
                    return ProcessScheduleDtoRuntimeType.Studio;
                case "Development":
                    return ProcessScheduleDtoRuntimeType.Development;
                case "StudioX":
                    return ProcessScheduleDtoRuntimeType.StudioX;
                case "Headless":
                    return ProcessScheduleDtoRuntimeType.Headless;
                case "StudioPro":
                    return ProcessScheduleDtoRuntimeType.StudioPro;
                case "TestAutomation":
                    return ProcessScheduleDtoRuntimeType.TestAutomation;
            }
            return null;
        }
    }
    /// <summary>
    /// The two stop strategy members, SoftStop and Kill, round-trip through these methods with
    /// identical spellings.
    /// </summary>
    internal static class ProcessScheduleDtoStopStrategyEnumExtension
    {
        internal static string ToSerializedValue(this ProcessScheduleDtoStopStrategy? value)
        {
            // Null input gives null without reaching the switch.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessScheduleDtoStopStrategy value)
        {
            switch (value)
            {
                case ProcessScheduleDtoStopStrategy.SoftStop:
                    return "SoftStop";
                case ProcessScheduleDtoStopStrategy.Kill:
                    return "Kill";
            }
            // Any value other than the two handled members ends here as null.
            return null;
        }

        /// <summary>
        /// Exact string match only; "kill" or an empty string returns null.
        /// </summary>
        internal static ProcessScheduleDtoStopStrategy? ParseProcessScheduleDtoStopStrategy(this string value)
        {
            switch (value)
            {
                case "SoftStop":
                    return ProcessScheduleDtoStopStrategy.SoftStop;
                case "Kill":
                    return ProcessScheduleDtoStopStrategy.Kill;
            }
            return null;
        }
    }
}
