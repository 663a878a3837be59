// Stand-in for the server's generated REST client: the data objects and enums that part 277 reads
// and sends, with the members that it uses.
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Web.ClientV3
{
    public enum RobotProvisionType { Manual, Automatic }
    public enum RobotType { NonProduction, Attended, Unattended, Development, StudioX, Headless }
    public enum JobPriority2 { Low, Normal, High }
    public enum AssetValueType2 { Text, Bool, Integer, Credential }
    public enum FeedType { Undefined, Processes, Libraries, Nuget }
    public enum ExecutionTriggerType { Manual, Scheduled, ExternalTool, Api }
    public enum BackgroundTaskQueueName { PackagePublish }
    public enum JobSource { Manual, Schedule, Agent }
    public enum StartStrategy { All, Specific, RobotCount, JobsCount, ModernJobsCount }
    public enum StopStrategy { SoftStop, Kill }
    public enum JobState { Pending, Running, Stopping, Terminating, Faulted, Successful, Stopped, Suspended, Resumed }
    public enum TestSetExecutionStatus { Pending, Started, Running, Completed, Successful, Failed, Cancelling, Cancelled }
    public enum TestCaseExecutionStatus { None, Pending, Running, Completed, Successful, Failed, Aborted, Skipped, Canceled, Cancelled = Canceled }

    public class FolderDto
    {
        public long? Id { get; set; }
        public string FullyQualifiedName { get; set; }
        public RobotProvisionType? ProvisionType { get; set; }
    }

    public class PackageFeedDto
    {
        public string Name { get; set; }
        public string FeedUrl { get; set; }
        public string ApiKey { get; set; }
        public FeedType? Purpose { get; set; }
    }

    public class AssetDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public AssetValueType2? ValueType { get; set; }
        public string StringValue { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public string CredentialUsername { get; set; }
        public string CredentialPassword { get; set; }
    }

    public class ODataValueOfIEnumerableOfAssetDto : ODataValue<AssetDto>
    {
    }

    public class BulkItemDtoOfString
    {
        public string Key { get; set; }
        public string Status { get; set; }
        public string Body { get; set; }
    }

    public class ProcessDto
    {
        public string Key { get; set; }
        public string Version { get; set; }
    }

    public class LibraryDto
    {
        public string Key { get; set; }
        public string Version { get; set; }
    }

    public class EntryPointDto
    {
        public long? Id { get; set; }
        public string Path { get; set; }
    }

    public class EnvironmentDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
    }

    public class ReleaseDto
    {
        public long? Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string ProcessKey { get; set; }
        public string ProcessVersion { get; set; }
        public bool? IsLatestVersion { get; set; }
        public bool? IsProcessDeleted { get; set; }
        public long? EnvironmentId { get; set; }
        public string EnvironmentName { get; set; }
        public long? EntryPointId { get; set; }
        public EntryPointDto EntryPoint { get; set; }
    }

    public class RobotDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string MachineName { get; set; }
        public RobotType? Type { get; set; }
    }

    public class MachineSessionRuntimeDto
    {
        public long? SessionId { get; set; }
        public string MachineName { get; set; }
        public string HostMachineName { get; set; }
        public string MachineType { get; set; }
        public string RuntimeType { get; set; }
        public string Status { get; set; }
    }

    public class StartProcessDto
    {
        public string ReleaseKey { get; set; }
        public StartStrategy? Strategy { get; set; }
        public List<long> RobotIds { get; set; }
        public List<long> MachineSessionIds { get; set; }
        public int? JobsCount { get; set; }
        public JobSource? Source { get; set; }
        public RobotType? RuntimeType { get; set; }
        public JobPriority2? JobPriority { get; set; }
        public string InputArguments { get; set; }
    }

    public class StartJobsRequest
    {
        public StartProcessDto StartInfo { get; set; }
    }

    public class StopJobsRequest
    {
        public List<long> JobIds { get; set; }
        public StopStrategy? Strategy { get; set; }
    }

    public class JobDto
    {
        public long? Id { get; set; }
        public Guid? Key { get; set; }
        public JobState? State { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string HostMachineName { get; set; }
        public string OutputArguments { get; set; }
        public string Info { get; set; }
        public RobotDto Robot { get; set; }
    }

    public class TestSetPackageDto
    {
        public string PackageIdentifier { get; set; }
        public string VersionMask { get; set; }
    }

    public class TestSetInputArgumentDto
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class TestCaseDefinitionDto
    {
        public string Name { get; set; }
        public string PackageIdentifier { get; set; }
    }

    public class TestCaseDto
    {
        public long? Id { get; set; }
        public long? DefinitionId { get; set; }
        public TestCaseDefinitionDto Definition { get; set; }
    }

    public class TestSetDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public EnvironmentDto Environment { get; set; }
        public List<TestSetPackageDto> Packages { get; set; }
        public List<TestCaseDto> TestCases { get; set; }
        public List<TestSetInputArgumentDto> InputArguments { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; } = new Dictionary<string, object>();
    }

    public class TestCaseAssertionDto
    {
        public string Message { get; set; }
        public bool? Succeeded { get; set; }
    }

    public class TestCaseExecutionDto
    {
        public long? Id { get; set; }
        public long? TestCaseId { get; set; }
        public long? JobId { get; set; }
        public Guid? JobKey { get; set; }
        public string DataVariationIdentifier { get; set; }
        public string VersionNumber { get; set; }
        public string EntryPointPath { get; set; }
        public TestCaseExecutionStatus? Status { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string InputArguments { get; set; }
        public string OutputArguments { get; set; }
        public string Info { get; set; }
        public List<TestCaseAssertionDto> TestCaseAssertions { get; set; }
    }

    public class TestSetExecutionDto
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public TestSetExecutionStatus? Status { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public List<TestCaseExecutionDto> TestCaseExecutions { get; set; }
    }

    public class TestCaseExecutionArgumentsDto
    {
        public long TestCaseExecutionId { get; set; }
    }

    public class ReexecuteTestCasesOptionsDto
    {
        public List<TestCaseExecutionArgumentsDto> TestCaseExecutions { get; set; }
    }

    public class BuildTestSetRequestMessage
    {
        public long ReleaseId { get; set; }
        public string VersionNumber { get; set; }
    }

    public class BackgroundTaskCount
    {
        public int? RunningCount { get; set; }
        public int? WaitingForCorrelationCount { get; set; }
        public int? AcquiredCount { get; set; }
        public int? ReadyCount { get; set; }
        public int? FaultedCount { get; set; }
        public int? TimeoutCount { get; set; }
    }

    public class LogDto
    {
        public string Level { get; set; }
        public string Message { get; set; }
        public DateTimeOffset? TimeStamp { get; set; }
    }
}
