// Stand-in for the maker's orchestrator API client (not to be used here): the data contracts of the
// OData resources that the activities read and write, written from their callers.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Client.Models
{
    public class ODataResponseList<T>
    {
        [JsonProperty("@odata.count")]
        public long? Count { get; set; }

        [JsonProperty("value")]
        public IList<T> Value { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetDtoValueScope { Global, PerRobot }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetDtoValueType { DBConnectionString, HttpConnectionString, Text, Bool, Integer, Credential, WindowsCredential, KeyValueList }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetRobotValueDtoValueType { DBConnectionString, HttpConnectionString, Text, Bool, Integer, Credential, WindowsCredential, KeyValueList }

    public class AssetRobotValueDto
    {
        public long? Id { get; set; }
        public long? RobotId { get; set; }
        public string RobotName { get; set; }
        public string KeyTrail { get; set; }
        public AssetRobotValueDtoValueType? ValueType { get; set; }
        public string StringValue { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public string CredentialUsername { get; set; }
        public string CredentialPassword { get; set; }
    }

    public class AssetDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public AssetDtoValueScope ValueScope { get; set; }
        public AssetDtoValueType? ValueType { get; set; }
        public string StringValue { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public string CredentialUsername { get; set; }
        public string CredentialPassword { get; set; }
        public IList<AssetRobotValueDto> RobotValues { get; set; }
    }

    public class ReleaseDto
    {
        public long? Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string ProcessKey { get; set; }
        public string ProcessVersion { get; set; }
        public string EnvironmentName { get; set; }
        public ArgumentMetadata Arguments { get; set; }
    }

    /// <summary>A process's arguments: JSON arrays of the input and output arguments.</summary>
    public class ArgumentMetadata
    {
        public string Input { get; set; }
        public string Output { get; set; }
    }

    public class QueueDefinitionDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SpecificDataJsonSchema { get; set; }
        public string OutputDataJsonSchema { get; set; }
        public string AnalyticsDataJsonSchema { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum JobDtoState { Pending, Running, Stopping, Terminating, Faulted, Successful, Stopped }

    public class JobDto
    {
        public long? Id { get; set; }
        public Guid? Key { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public JobDtoState? State { get; set; }
        public string Source { get; set; }
        public string Info { get; set; }
        public ReleaseDto Release { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum StartProcessDtoStrategy { All, Specific, RobotCount }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum StartProcessDtoSource { Manual, Schedule }

    public class StartProcessDto
    {
        public StartProcessDto() { }

        public StartProcessDto(string releaseKey, StartProcessDtoStrategy strategy, IList<long?> robotIds = null, int? noOfRobots = null,
            StartProcessDtoSource? source = null)
        {
            ReleaseKey = releaseKey;
            Strategy = strategy;
            RobotIds = robotIds;
            NoOfRobots = noOfRobots;
            Source = source;
        }

        public string ReleaseKey { get; set; }
        public StartProcessDtoStrategy Strategy { get; set; }
        public IList<long?> RobotIds { get; set; }
        public int? NoOfRobots { get; set; }
        public StartProcessDtoSource? Source { get; set; }
    }

    public class StartJobParameters
    {
        public StartJobParameters() { }

        public StartJobParameters(StartProcessDto startInfo) { StartInfo = startInfo; }

        [JsonProperty("startInfo")]
        public StartProcessDto StartInfo { get; set; }
    }

    public class StopJobParameters
    {
        public StopJobParameters() { }

        public StopJobParameters(string strategy) { Strategy = strategy; }

        [JsonProperty("strategy")]
        public string Strategy { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueItemDtoStatus { New, InProgress, Failed, Successful, Abandoned, Retried, Deleted, Deferred }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueItemDtoPriority { High, Normal, Low }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueItemDtoReviewStatus { None, InReview, Verified, Retried }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessingExceptionDtoType { ApplicationException, BusinessException }

    public class ProcessingExceptionDto
    {
        public long? Id { get; set; }
        public string Reason { get; set; }
        public string Details { get; set; }
        public ProcessingExceptionDtoType? Type { get; set; }
        public string AssociatedImageFilePath { get; set; }
    }

    public class QueueItemDto
    {
        public long? Id { get; set; }
        public long? QueueDefinitionId { get; set; }
        public QueueItemDtoStatus? Status { get; set; }
        public QueueItemDtoReviewStatus? ReviewStatus { get; set; }
        public Guid? Key { get; set; }
        public string Reference { get; set; }
        public QueueItemDtoPriority? Priority { get; set; }
        public DateTime? StartProcessing { get; set; }
        public int? RetryNumber { get; set; }
        public string SpecificData { get; set; }
        public string Progress { get; set; }
        public byte[] RowVersion { get; set; }
        public ProcessingExceptionDto ProcessingException { get; set; }
    }

    public class LongVersionedEntity
    {
        public LongVersionedEntity() { }

        public LongVersionedEntity(byte[] rowVersion = null, long? id = null)
        {
            RowVersion = rowVersion;
            Id = id;
        }

        public byte[] RowVersion { get; set; }
        public long? Id { get; set; }
    }

    public class DeleteBulkParameters
    {
        public DeleteBulkParameters() { }

        public DeleteBulkParameters(IList<LongVersionedEntity> queueItems) { QueueItems = queueItems; }

        [JsonProperty("queueItems")]
        public IList<LongVersionedEntity> QueueItems { get; set; }
    }

    public class ProcessAlertDto
    {
        public ProcessAlertDto() { }

        /// <summary>
        /// The severity is sent by its name.
        /// </summary>
        public ProcessAlertDto(string message, object severity, string robotName, string processName, string creationTime)
        {
            Message = message;
            Severity = severity?.ToString();
            RobotName = robotName;
            ProcessName = processName;
            CreationTime = creationTime;
        }

        public string Message { get; set; }
        public string Severity { get; set; }
        public string RobotName { get; set; }
        public string ProcessName { get; set; }
        public string CreationTime { get; set; }
    }

    public class Parameters
    {
        public Parameters() { }

        public Parameters(ProcessAlertDto alert) { Alert = alert; }

        [JsonProperty("alert")]
        public ProcessAlertDto Alert { get; set; }
    }
}

namespace UiPath.Orchestrator.Client.Models
{
    // The folder, bucket, settings and typed list contracts that the system activities' designers read.
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FolderDtoFeedType { Undefined, Processes, PersonalWorkspace, FolderHierarchy }

    public class FolderDto
    {
        public long? Id { get; set; }
        public string DisplayName { get; set; }
        public string FullyQualifiedName { get; set; }
        public bool? IsPersonal { get; set; }
        public FolderDtoFeedType? FeedType { get; set; }
        public long? ParentId { get; set; }
    }

    public class ExtendedFolderDto : FolderDto
    {
    }

    public class BucketDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Identifier { get; set; }
    }

    public class BlobFileDto
    {
        public string FullPath { get; set; }
        public string ContentType { get; set; }
        public long? Size { get; set; }
        public bool? IsDirectory { get; set; }
    }

    public class NameValueDto
    {
        public NameValueDto() { }

        public NameValueDto(string name = null, string value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ResponseDictionaryDto
    {
        public IList<NameValueDto> Items { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum StartProcessDtoJobPriority { Low, Normal, High }

    public class ODataResponseListAssetDto : ODataResponseList<AssetDto> { }
    public class ODataResponseListReleaseDto : ODataResponseList<ReleaseDto> { }
    public class ODataResponseListQueueDefinitionDto : ODataResponseList<QueueDefinitionDto> { }
    public class ODataResponseListFolderDto : ODataResponseList<FolderDto> { }
    public class ODataResponseListBucketDto : ODataResponseList<BucketDto> { }
    public class ODataResponseListBlobFileDto : ODataResponseList<BlobFileDto> { }
}
