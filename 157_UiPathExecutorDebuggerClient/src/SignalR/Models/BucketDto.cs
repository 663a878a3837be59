using System;

namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    /// <summary>The orchestrator's options of a storage bucket (flags; none set: a plain bucket).</summary>
    [Flags]
    public enum BucketDtoOptions
    {
        _0 = 0
    }

    /// <summary>A storage bucket of the orchestrator, as its API reads and writes it.</summary>
    public class BucketDto
    {
        public long? Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid Identifier { get; set; }

        public string Password { get; set; }

        public BucketDtoOptions Options { get; set; }
    }
}
