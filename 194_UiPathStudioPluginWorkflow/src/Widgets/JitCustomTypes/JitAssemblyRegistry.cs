/*
 * Central registry of JIT-generated assemblies. At construction it registers itself with the
 * project assembly assistant as a project assembly provider. InitializeAsync runs custom-type and
 * typed-data-table setup concurrently. If custom-type setup throws FileNotFoundException, types
 * are rebuilt from the schema one argument set at a time, and each produced assembly is announced
 * through Process. Process raises JitAssembliesUpdated with the new assembly and, when present,
 * the stale one it replaces. Loaded assemblies come from the repository; paths fall back to the
 * schema when nothing is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;
using UiPath.Studio.Project.Client.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.JitCustomTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    internal class JitAssemblyRegistry : IJitAssemblyRegistry, IJitAssemblyManager, IProjectAssemblyProvider
    {
        private readonly IAssemblyContainer _assemblyContainer;
        private readonly ICustomTypesGenerator _customTypesGenerator;
        private readonly IJitAssemblyRepository _jitAssemblyRepository;
        private readonly ITypedDataTableGenerator _typedDataTableGenerator;
        private readonly IJitAssemblySchemaReader _schemaReader;

        public JitAssemblyRegistry(
            IAssemblyContainer assemblyContainer,
            ICustomTypesGenerator customTypesGenerator,
            ITypedDataTableGenerator typedDataTableGenerator,
            IJitAssemblyRepository jitAssemblyRepository,
            IProjectAssemblyAssistant projectAssemblyAssistant,
            IJitAssemblySchemaReader schemaReader)
        {
            _assemblyContainer = assemblyContainer;
            _customTypesGenerator = customTypesGenerator;
            _jitAssemblyRepository = jitAssemblyRepository;
            _typedDataTableGenerator = typedDataTableGenerator;
            _schemaReader = schemaReader;
            // Runs after every field is assigned, so the assistant can call back into this
            // provider right away.
            projectAssemblyAssistant.RegisterProjectAssemblyProvider(this);
        }

        /// <summary>
        /// Recomputed from the repository on each access, not cached.
        /// </summary>
        public IReadOnlyCollection<Assembly> Assemblies => GetAllJitAssemblies();

        public IReadOnlyCollection<string> GetAssembliesPaths(string projectDirectory)
        {
            // If the repository yields null or an empty collection, paths are taken from the
            // schema instead of loaded assemblies.
            var assemblies = Assemblies?.ToList();
            if (assemblies?.Any() == true)
            {
                return assemblies.Select(a => a.Location).ToArray();
            }
            
            return GetAllJitAssembliesPaths(projectDirectory) ?? Array.Empty<string>();
        }

        public async Task Process(GenerateTypeResult result)
        {
            // The new assembly is always included; a stale one is added only when the result
            // carries it.
            var args = new JitAssembliesEventArgs(new List<Assembly>
            {
                result.NewAssembly.Assembly
            });
            if (result.StaleAssembly != null)
            {
                args.StaleAssemblies = new List<Assembly>
                {
                    result.StaleAssembly.Assembly
                };
            }

            // With no subscribers, processing a result does nothing.
            if (JitAssembliesUpdated != null)
            {
                await JitAssembliesUpdated.SafeInvokeAsync(this, args);
            }
        }

        public event AsyncEventHandler<JitAssembliesEventArgs> JitAssembliesUpdated;

        public async ValueTask InitializeAsync(string projectDirectory)
        {
            if (projectDirectory is null)
            {
                throw new ArgumentNullException(nameof(projectDirectory));
            }
            // Both initializations start before either is awaited; a fault in one surfaces only
            // after both have finished.
            await Task.WhenAll(
                InitializeCustomTypes(projectDirectory),
                InitializeTypedDataTable(projectDirectory));
        }

        private async Task InitializeCustomTypes(string projectDirectory)
        {
            try
            {
                await _customTypesGenerator.InitializeAsync(projectDirectory, GetReferencedAssemblies());
            }
            catch (FileNotFoundException)
            {
                var assembliesGenerateArgs =
                    _customTypesGenerator.GetAssembliesGenerateArgsFromSchema(projectDirectory, _assemblyContainer.GetActivitiesAssemblies());
                foreach (var generateArgs in assembliesGenerateArgs)
                {
                  // Schema-derived arguments were built with only the activities assemblies; this
                  // replaces them with the full merged set before generation.
                  generateArgs.ReferencedAssemblies = GetReferencedAssemblies();
                  var generatedAssembly =
                      await _customTypesGenerator.InitializeNestedTypesAsync(projectDirectory, generateArgs);
                  // No stale assembly is passed, so each event lists only the new one; items are
                  // processed in order, each event awaited before the next generation starts.
                  await Process(new GenerateTypeResult(typeof(Type), null, generatedAssembly));
                }
            }
        }

        private Task InitializeTypedDataTable(string projectDirectory)
        {
            // Typed data tables get only the activities assemblies, not the container's other
            // loaded assemblies.
            return _typedDataTableGenerator.InitializeAsync(projectDirectory, _assemblyContainer.GetActivitiesAssemblies()).AsTask();
        }

        public IReadOnlyCollection<Assembly> GetAllJitAssemblies()
        {
            return _jitAssemblyRepository.GetJitAssemblies();
        }

        public IReadOnlyCollection<string> GetAllJitAssembliesPaths(string projectDirectory)
        {
            return _schemaReader.GetAssemblyPathsFromSchema(projectDirectory).ToArray();
        }

        public async ValueTask ClearPreviousWorkflowStates(string projectDirectory)
        {
            await _jitAssemblyRepository.ClearPreviousWorkflowStates(projectDirectory);
        }

        private IReadOnlyCollection<Assembly> GetReferencedAssemblies()
        {
            // Same merge as the designer service: activities assemblies first, duplicates dropped,
            // first occurrence kept.
            var referencedAssemblies = _assemblyContainer.GetActivitiesAssemblies()
                .Concat(_assemblyContainer.Assemblies.Select(assemblyInfo => assemblyInfo.Assembly))
                .Distinct()
                .ToList();
            return referencedAssemblies;
        }
    }
}
