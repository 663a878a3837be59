/*
 * Plain settable holder for a list of assembly names and two further name strings, with no logic.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ActivitiesMetadata.Shared;

[ExcludeFromCodeCoverage]
public class UiAutomationWasmConfiguration
{
    public List<string> Assemblies { get; set; }
        
    public string EntryPointDll { get; set; }
        
    public string WasmInteropType { get; set; }
}
