using System;

namespace UiPath.Studio.Orchestrator.Folders.Models.Dtos
{
    /// <summary>The kind of machine that a folder offers: a non-production machine runs no jobs of production.</summary>
    public enum Scope
    {
        Default,
        NonProduction
    }

    /// <summary>A machine (or machine template) of an Orchestrator folder.</summary>
    public class MachineDto : ICloneable
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public Scope Scope { get; set; }

        public MachineDto Clone() => (MachineDto)MemberwiseClone();

        object ICloneable.Clone() => Clone();

        public override string ToString() => Name;
    }

    /// <summary>A session of a robot on a connected machine.</summary>
    public class MachineSessionRuntimeDto : ICloneable
    {
        public long? SessionId { get; set; }

        public string MachineName { get; set; }

        public MachineSessionRuntimeDto Clone() => (MachineSessionRuntimeDto)MemberwiseClone();

        object ICloneable.Clone() => Clone();

        public override string ToString() => MachineName;
    }

    /// <summary>A robot user of an Orchestrator folder.</summary>
    public class RobotsFromFolderModel : ICloneable
    {
        public long Id { get; set; }

        public string UserName { get; set; }

        public RobotsFromFolderModel Clone() => (RobotsFromFolderModel)MemberwiseClone();

        object ICloneable.Clone() => Clone();

        public override string ToString() => UserName;
    }
}
