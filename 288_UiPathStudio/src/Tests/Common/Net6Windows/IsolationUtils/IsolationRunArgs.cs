/*
 * Data sent to the isolation host: the runner's type and assembly, extra assembly paths, and the
 * serialized argument.
 */
using System.Collections.Generic;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public class IsolationRunArgs
    {
        public string RunnerFullName { get; set; }
        /// <summary>
        /// Filled from Assembly.Location, so it holds the assembly's file path rather than its full
        /// name.
        /// </summary>
        public string RunnerAssemblyFullName { get; set; }
        public IReadOnlyCollection<string> Assemblies { get; set; }
        public BinaryValue Args { get; set; }
    }
}
