/*
 * Loads global-variables assemblies into one shared load context. The assembly either comes from
 * an existing built file or is compiled first from the variable definitions. Both public paths use
 * GlobalVariablesPathUtils to copy the assembly to a temporary location and then load that copy
 * rather than the original path. LoadFromPath also asks the path utilities to clean the local
 * variables directory of real assemblies other than the one it was given. A null path, a null temp
 * copy, a failed compile or a load exception all come back as a null result.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables;
using UiPath.Studio.Workflow.Shared.GlobalVariables;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Workflow.GlobalVariables
{
    internal class GlobalVariablesAssemblyManager : IGlobalVariablesAssemblyManager
    {
        private readonly IFileSystem _fileSystem;
        private readonly Func<ExpressionLanguage, GlobalVariablesCompiler> _compilerFactory;
        private readonly IGlobalVariablesSerializer _variablesSerializer;

        /// <summary>
        /// One context serves every load this manager does. Because it is non-collectible, nothing
        /// loaded into it can be unloaded while the process runs.
        /// </summary>
        private AssemblyLoadContext _assemblyContext = new("GlobalVariablesAssemblyContext", isCollectible: false);

        public GlobalVariablesAssemblyManager(
            IFileSystem fileSystem,
            Func<ExpressionLanguage, GlobalVariablesCompiler> compilerFactory,
            IGlobalVariablesSerializer variablesSerializer)
        {
            _fileSystem = fileSystem;
            _compilerFactory = compilerFactory;
            _variablesSerializer = variablesSerializer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Assembly LoadFromPath(string projectDirectory, string assemblyPath)
        {
            if (assemblyPath == null)
            {
                return null;
            }

            // From here on only the temporary copy is loaded. The file at assemblyPath is what the
            // cleanup step below keeps.
            var tempAssemblyPath = GlobalVariablesPathUtils.CreateAssemblyTempCopy(_fileSystem, projectDirectory, assemblyPath);

            if (tempAssemblyPath == null)
            {
                return null;
            }

            // The boolean result is not checked. When loading throws, assembly stays null, and
            // that null is what the method returns.
            LoadAssemblyFromPath(tempAssemblyPath, out var assembly);

            var variablesDirectory = GlobalVariablesPathUtils.GetLocalVariablesDirectory(_fileSystem, projectDirectory);

            // cleanup real assembly after temporary assembly is loaded
            GlobalVariablesPathUtils.TryCleanRealAssembliesExcept(_fileSystem, variablesDirectory, assemblyPath);

            return assembly;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Assembly GenerateCorrespondingAssembly(ExpressionLanguage language, string projectDirectory, IEnumerable<GlobalVariableDefinition> variables)
        {
            // The compiler reports the path of the file it wrote. Unlike LoadFromPath, this path
            // does no cleanup of other assemblies afterwards.
            if (!GenerateAssembly(language, projectDirectory, variables, out var assemblyPath))
            {
                return null;
            }

            var tempAssemblyPath = GlobalVariablesPathUtils.CreateAssemblyTempCopy(_fileSystem, projectDirectory, assemblyPath);

            if (tempAssemblyPath == null)
            {
                return null;
            }

            LoadAssemblyFromPath(tempAssemblyPath, out var assembly);

            return assembly;
        }

        /// <summary>
        /// Every exception from LoadFromAssemblyPath is caught and turned into false, with assembly
        /// left null.
        /// </summary>
        private bool LoadAssemblyFromPath(string assemblyPath, out Assembly assembly)
        {
            assembly = null;

            try
            {
                assembly = _assemblyContext.LoadFromAssemblyPath(assemblyPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The factory supplies a compiler for the requested language on each call. The output goes
        /// to the project's local variables directory, under a name built from the serializer's
        /// reference for this set of variables.
        /// </summary>
        private bool GenerateAssembly(ExpressionLanguage language, string projectDirectory, IEnumerable<GlobalVariableDefinition> variables, out string assemblyPath)
        {
            var variablesLocalPath = GlobalVariablesPathUtils.GetLocalVariablesDirectory(_fileSystem, projectDirectory);
            var assemblyName = GlobalVariablesPathUtils.GetAssemblyName(_variablesSerializer.GetUniqueSerializationReference(variables));

            return _compilerFactory.Invoke(language).Run(variables, variablesLocalPath, assemblyName, out assemblyPath);
        }
    }
}
