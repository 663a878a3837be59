using System;

namespace UiPath.Studio.Shared.Assemblies
{
    public enum AssemblyLoadResultType
    {
        Success,
        Error,
        Outdated,
        Ignored
    }

    /// <summary>
    /// How loading one assembly of the project went, with the error's message when it failed.
    /// </summary>
    [Serializable]
    public class AssemblyLoadResult
    {
        public AssemblyLoadResult()
        {
        }

        public AssemblyLoadResult(string path, AssemblyLoadResultType resultType, string message)
        {
            Path = path;
            ResultType = resultType;
            Message = message;
        }

        public string Path { get; set; }

        public AssemblyLoadResultType ResultType { get; set; }

        public string Message { get; set; }
    }
}

namespace UiPath.Studio.Shared.Assemblies
{
    /// <summary>Gives assemblies of the project that live outside the package folders (generated or built ones).</summary>
    public interface IProjectAssemblyProvider
    {
        System.Collections.Generic.IReadOnlyCollection<System.Reflection.Assembly> Assemblies { get; }

        /// <summary>The files of those assemblies for the project in the folder given (none for in-memory ones).</summary>
        System.Collections.Generic.IReadOnlyCollection<string> GetAssembliesPaths(string projectDirectory);
    }

    /// <summary>Gathers the project's assemblies, among them those of the providers registered with it.</summary>
    public interface IProjectAssemblyAssistant
    {
        void RegisterProjectAssemblyProvider(IProjectAssemblyProvider provider);
    }
}
