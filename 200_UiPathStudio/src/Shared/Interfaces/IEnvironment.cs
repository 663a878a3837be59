using System;

namespace UiPath.Studio.Shared.Interfaces
{
    /// <summary>What the studio reads of its process's environment, so that it can be given other values.</summary>
    public interface IEnvironment
    {
        string CurrentDirectory { get; }

        string GetFolderPath(Environment.SpecialFolder folder);
    }
}
