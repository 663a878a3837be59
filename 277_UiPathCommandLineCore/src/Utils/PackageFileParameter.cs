/*
 * Holds a FileParameter together with a ValueTask-returning callback named DisposeFunc.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils;

public class PackageFileParameter
{
    public FileParameter FileParameter { get; set; }
    public Func<ValueTask> DisposeFunc { get; set; }
}
