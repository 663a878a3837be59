using TelemetryClient.Contracts.Attributes;

namespace UiPath.Studio.Analytics.Operations
{
    /// <summary>
    /// An operation over several files, with their count.
    /// </summary>
    public class MultipleFilesOperation : StudioTelemetryOperation
    {
        public MultipleFilesOperation(string name) : base(name)
        {
        }

        [TelemetryPropertyAttribute]
        public int FileCount { get; set; }
    }
}
