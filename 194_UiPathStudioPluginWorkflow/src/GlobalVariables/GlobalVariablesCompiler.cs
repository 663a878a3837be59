/*
 * Holds the language-independent build of global variables into an assembly, leaving source
 * generation and compilation options to a subclass. Run asks GetSyntaxTrees for source and takes
 * the non-dynamic activity assemblies as dependencies. It then has CreateCompilation combine them
 * with the core library references, emits the result into memory, writes the DLL and removes other
 * generated assemblies from the output folder.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.IO.Abstractions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.VisualBasic;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Project;
using UiPath.Project.Extensions;
using UiPath.Shared.Extensions;
using UiPath.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.Workflow.GlobalVariables;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.GlobalVariables
{
    internal abstract class GlobalVariablesCompiler
    {
        protected abstract string GlobalVariablesTemplate { get; }
        protected abstract string GlobalConstantsTemplate { get; }

        protected abstract IEnumerable<SyntaxTree> GetSyntaxTrees(IEnumerable<GlobalVariableDefinition> globalVariables);
        protected abstract Compilation CreateCompilation(string assemblyName, IEnumerable<SyntaxTree> syntaxTrees, IEnumerable<Assembly> dependencies);

        private readonly IFileSystem _fileSystem;
        private readonly IAssemblyContainer _assemblyContainer;

        /// <summary>
        /// The core library is always referenced, so basic types resolve even when no activity
        /// assembly is loaded.
        /// </summary>
        private readonly List<Assembly> _platformAssemblies = new()
        {
            typeof(int).Assembly
        };

        public GlobalVariablesCompiler(IFileSystem fileSystem, IAssemblyContainer assemblyContainer)
        {
            _fileSystem = fileSystem;
            _assemblyContainer = assemblyContainer;
        }
        
        /// <summary>
        /// Returns true only when compilation succeeds and the file is written. assemblyPath is set
        /// before any work, so callers receive it even when Run returns false.
        /// </summary>
        public bool Run(
            IEnumerable<GlobalVariableDefinition> globalVariables,
            string outputDirectory,
            string assemblyName,
            out string assemblyPath)
        {
            assemblyPath = Path.Combine(outputDirectory, assemblyName + ".dll");
            var syntaxTrees = GetSyntaxTrees(globalVariables);
            // Dynamic assemblies are skipped because they have no file location that a metadata
            // reference could be built from.
            var dependencies = _assemblyContainer.GetActivitiesAssemblies().Where(a => !a.IsDynamic);
            var compilation = CreateCompilation(assemblyName, syntaxTrees, dependencies);

            using var asmStream = new MemoryStream();
            using var win32Resources = compilation.CreateDefaultWin32Resources(true, false, null, null);
            EmitResult result = compilation.Emit(
                                    asmStream,
                                    win32Resources: win32Resources);

            // On compile errors nothing is written and the diagnostics are dropped; the caller
            // sees only false.
            if (!result.Success)
                return false;

            // Any exception from writing the file or from the cleanup is swallowed and turned into
            // a false result.
            try
            {
                _fileSystem.File.WriteAllBytes(assemblyPath, asmStream.ToArray());
                // Cleanup runs only after the new file is written, and it excludes that file from
                // removal.
                GlobalVariablesPathUtils.TryCleanRealAssembliesExcept(_fileSystem, outputDirectory, assemblyPath);
                
                return result.Success;
            }
            catch (Exception)
            {
            }

            return false;
        }

        protected static string GetTypeFullName(GlobalVariableDefinition variable, ExpressionLanguage language)
        {
            return System.Type.GetType(variable.TypeFullyQualifiedName).GetFriendlyTypeName(language);
        }

        /// <summary>
        /// Locations go through a HashSet so that an assembly listed both as a platform assembly
        /// and as a dependency is referenced only once.
        /// </summary>
        protected IEnumerable<MetadataReference> GetMetadataReferences(IEnumerable<Assembly> dependencies)
        {
            var metadataReferences = new List<MetadataReference>();
            var locations = new HashSet<string>();

            _platformAssemblies.ForEach(dependency => locations.Add(dependency.Location));
            dependencies.ForEach(dependency => locations.Add(dependency.Location));
            locations.ForEach(location =>
            {
                metadataReferences.Add(MetadataReference.CreateFromFile(location));
            });

            return metadataReferences;
        }
    }
}
