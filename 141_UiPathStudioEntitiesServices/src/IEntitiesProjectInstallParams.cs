using System;
using UiPath.Studio.Entities.Models;

namespace UiPath.Studio.Entities.Services
{
    /// <summary>
    /// The part of an entities installation that the project process needs to build and load the
    /// entities assembly.
    /// </summary>
    public interface IEntitiesProjectInstallParams
    {
        string DataPath { get; }
        string UniqueReference { get; }
        string ServiceDocument { get; }
        EntitiesCompilerParams CompilerParams { get; }
    }

    [Serializable]
    public sealed class EntitiesProjectInstallParams : IEntitiesProjectInstallParams
    {
        public string DataPath { get; set; }
        public string UniqueReference { get; set; }
        public string ServiceDocument { get; set; }
        public EntitiesCompilerParams CompilerParams { get; set; }
    }
}
