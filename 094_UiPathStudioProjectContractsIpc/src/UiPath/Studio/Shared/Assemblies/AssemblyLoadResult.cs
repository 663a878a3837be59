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
