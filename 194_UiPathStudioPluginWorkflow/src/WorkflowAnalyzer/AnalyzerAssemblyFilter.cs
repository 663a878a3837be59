/*
 * Decides which assemblies count as browsable. Dynamic assemblies and those whose simple name
 * matches one of the application's bin assemblies are rejected, except names starting with
 * "UiPath.DataService" and the name "ConnectionClient", which are removed from the exclusion list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    public class AnalyzerAssemblyFilter : IAnalyzerAssemblyFilter, IBrowsableAssemblyFilter
    {
        private readonly HashSet<string> _blacklistedAssemblyNames;

        public AnalyzerAssemblyFilter()
        {
            // Membership tests ignore case, but the StartsWith filter on the next line is
            // case-sensitive, so only names starting with "UiPath.DataService" in exactly that
            // casing are removed.
            _blacklistedAssemblyNames = new HashSet<string>(AssemblyUtils.GetBinAssemblies().Select(x => x.Item1), System.StringComparer.OrdinalIgnoreCase);

            _blacklistedAssemblyNames.RemoveWhere(x => x.StartsWith("UiPath.DataService"));
            _blacklistedAssemblyNames.Remove("ConnectionClient");
        }

        public bool IsBrowsable(Assembly assembly)
        {
            // Only the simple name is compared, so every version of an excluded assembly is
            // rejected.
            return !assembly.IsDynamic && !_blacklistedAssemblyNames.Contains(new AssemblyName(assembly.FullName).Name);
        }
    }
}
