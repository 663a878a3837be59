using System;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.App.Wrappers
{
    /// <summary>The process's own environment.</summary>
    public sealed class EnvironmentWrapper : IEnvironment
    {
        public string CurrentDirectory => Environment.CurrentDirectory;

        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
    }
}
