using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>Decides which assemblies the workflow analyzer loads: only browsable ones.</summary>
    public interface IAnalyzerAssemblyFilter
    {
        bool IsBrowsable(Assembly assembly);
    }

    public static class AnalyzerAssemblyFilterExtensions
    {
        /// <summary>The items whose assembly the filter lets through, in their order.</summary>
        public static IEnumerable<T> GetBrowsableAssemblies<T>(this IAnalyzerAssemblyFilter filter, IEnumerable<T> items, Func<T, Assembly> assemblyOf)
            => items.Where(item => assemblyOf(item) is { } assembly && filter.IsBrowsable(assembly));

        /// <summary>The same filtering through the plug-in's browsable-assembly filter.</summary>
        internal static IEnumerable<T> GetBrowsableAssemblies<T>(this UiPath.Studio.Plugin.Workflow.Services.Interfaces.IBrowsableAssemblyFilter filter, IEnumerable<T> items, Func<T, Assembly> assemblyOf)
            => items.Where(item => assemblyOf(item) is { } assembly && filter.IsBrowsable(assembly));
    }
}
