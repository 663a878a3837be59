/*
 * A plain record of a process name, package name, entry point path and deployed flag.
 */
namespace UiPath.CommandLine.Core.Models
{
    public class ProcessToCreate
    {
        public string ProcessName { get; set; }
        public string PackageName { get; set; }
        public string EntryPointPath { get; set; }
        public bool IsDeployed { get; set; }
    }
}
