using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces
{
    /// <summary>
    /// Compiles the project's code files at design time, so that the designer sees their types.
    /// </summary>
    internal interface IDesignTimeCompilerService
    {
        DesignTimeAssemblyCompilationCache AssemblyCompilationCache { get; }

        /// <summary>False when nothing was compiled; the callback gets the assemblies of a build that succeeded.</summary>
        Task<bool> CompileAsync(List<SourceSyntaxTree> syntaxTrees, Func<Assembly, Assembly, Task> onSuccessfulCompilation);
    }
}
