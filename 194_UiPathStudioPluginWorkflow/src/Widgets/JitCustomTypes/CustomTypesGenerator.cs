/*
 * Produces compiled custom-entity assemblies for a project and hands them to a JIT assembly
 * repository. InitializeAsync first loads the project's assemblies already on disk and keeps those
 * whose provider name matches the custom-entities provider. Only when none match does it read the
 * repository's schema, turn each matching compiler command into generation arguments and compile
 * each one. GenerateAssemblyAsync is the shared compile path: it builds the entities bundle,
 * checks that the requested type resolves, compiles against metadata references taken from the
 * given assemblies and throws on failure. BuildDynamicEntityAssembly compiles on demand and asks
 * the repository to load the result along with a rebuilt compiler command, which needs a project
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    internal class CustomTypesGenerator : ICustomTypesGenerator
    {
        /// <summary>
        /// Provider name written onto every assembly and compiler command this class creates, and
        /// used as the filter when reading from disk or schema, so entries from other providers are
        /// ignored.
        /// </summary>
        private const string CustomEntitiesProviderName = "CustomEntities";

        private readonly IProjectWrapper _projectWrapper;
        private readonly IJitAssemblyRepository _assemblyRepository;

        /// <summary>
        /// The project wrapper is optional; without it BuildDynamicEntityAssembly cannot find a
        /// project path and throws InvalidOperationException, while the other methods take the
        /// directory as a parameter.
        /// </summary>
        public CustomTypesGenerator(IJitAssemblyRepository assemblyRepository, IProjectWrapper projectWrapper = null)
        {
            _projectWrapper = projectWrapper;
            _assemblyRepository = assemblyRepository;
        }

        /// <summary>
        /// Delegates straight to the repository and returns its lookup result unchanged.
        /// </summary>
        public bool GetJitAssembly(EntityAssemblyKey entityAssemblyKey, out CustomTypesAssembly customAssemblyWrapper)
        {
            return _assemblyRepository.GetJitAssembly(entityAssemblyKey, out customAssemblyWrapper);
        }

        public async ValueTask InitializeAsync(string projectDirectory, IReadOnlyCollection<System.Reflection.Assembly> referencedAssemblies)
        {
            // Filtering by provider name means only custom-entity assemblies are reused.
            var customTypeAssemblyWrappers = _assemblyRepository.GetAssembliesFromDisk(projectDirectory)
                .Where(assemblyWrapper => assemblyWrapper.ProviderName.Equals(CustomEntitiesProviderName))
                .ToList();

            // Regeneration from the schema happens only when disk held no matching assembly at
            // all; if at least one exists, nothing is compiled even if the schema lists more
            // commands.
            if (!customTypeAssemblyWrappers.Any())
            {
                var argsCollection = GetAssembliesGenerateArgsFromSchema(projectDirectory, referencedAssemblies);
                // Commands are compiled one after another, each awaited in turn; a failure throws
                // out of the loop and the store call below is skipped.
                foreach (var generateArgs in argsCollection)
                {
                    CustomTypesAssembly generatedAssemblyWrapper = await GenerateAssemblyAsync(generateArgs);
                    customTypeAssemblyWrappers.Add(generatedAssemblyWrapper);
                }
            }

            // The list is stored whether it was reused or freshly generated, and also when it is
            // empty.
            await _assemblyRepository.StoreAssembliesAsync(projectDirectory, customTypeAssemblyWrappers);
        }

        public async ValueTask<CustomTypesAssembly> InitializeNestedTypesAsync(
            string projectDirectory,
            CustomTypeGenerateArgs customTypeGenerateArgs)
        {
            // Unlike InitializeAsync, this always compiles and stores a single assembly, without
            // looking on disk first.
            CustomTypesAssembly customTypeAssemblyWrapper = await GenerateAssemblyAsync(customTypeGenerateArgs);
            await _assemblyRepository.StoreSingleAssemblyAsync(projectDirectory, customTypeAssemblyWrapper);
            return customTypeAssemblyWrapper;
        }

        /// <summary>
        /// Lazily maps each custom-entities compiler command in the schema to generation args. The
        /// type name is the first type in the bundle, or null if the bundle or its type list is
        /// missing, and each args object passes through Validate. Because the query is deferred,
        /// the schema is read and validation runs only when the caller enumerates it.
        /// </summary>
        public IEnumerable<CustomTypeGenerateArgs> GetAssembliesGenerateArgsFromSchema(string projectDirectory,
            IReadOnlyCollection<System.Reflection.Assembly> referencedAssemblies) =>
            _assemblyRepository
                .GetJitAssemblySchema(projectDirectory)
                .JitAssemblyCompilerCommands
                .Where(compilerCommand => compilerCommand.ProviderName.Equals(CustomEntitiesProviderName))
                .Select(compilerCommand =>
                    new CustomTypeGenerateArgs
                    {
                        ReferencedAssemblies = referencedAssemblies,
                        EntitiesKey = compilerCommand.EntityAssemblyKey,
                        CustomTypeName = compilerCommand.BundleOptions.EntitiesBundle?.Types?.FirstOrDefault()?.Name,
                        BundleOptions = compilerCommand.BundleOptions.ConvertToBundleOptions()
                    }.Validate<CustomTypeGenerateArgs>());

        public ValueTask<CustomTypesAssembly> BuildDynamicEntityAssembly(CustomTypeGenerateArgs args) =>
            BuildDynamicEntityAssemblyInternal(args);

        private async ValueTask<CustomTypesAssembly> BuildDynamicEntityAssemblyInternal(CustomTypeGenerateArgs args)
        {
            // Null when no project wrapper was supplied, which then fails the check below.
            string projectDirectory = _projectWrapper?.GetProjectPath();

            if (string.IsNullOrEmpty(projectDirectory))
            {
                throw new InvalidOperationException("Canont determine project directory");
            }

            // The compiler command is rebuilt from the same args so that the repository receives
            // both the bytes and the command describing them.
            CustomTypesAssembly customTypeAssemblyWrapper = await GenerateAssemblyAsync(args);
            JitAssemblyCompilerCommand compilerCommand = await GetCompilerCommandAsync(args);
            return await _assemblyRepository.LoadGeneratedAssemblyAsync(projectDirectory, customTypeAssemblyWrapper, compilerCommand);
        }

        private static async ValueTask<CustomTypesAssembly> GenerateAssemblyAsync(CustomTypeGenerateArgs args)
        {
            EntityAssemblyKey entitiesKey = args.EntitiesKey;
            // CreateEntitiesBundleTask is awaited here and again in GetCompilerCommandAsync, so
            // BuildDynamicEntityAssembly requests the bundle twice.
            var bundle = await args.CreateEntitiesBundleTask();
            // Fails before any compilation if the requested type name is not in the bundle.
            if (!bundle.TryResolveType(args.CustomTypeName, out var entityType))
            {
                throw new KeyNotFoundException($"Type not found in bundle: {args.CustomTypeName}");
            }
            // The namespace is the entity key name plus ".Bundle", e.g. key name Orders gives
            // Orders.Bundle, and the same value is copied onto the returned assembly.
            var compilerOptions = new CustomDataTypesCompilerOptions
            {
                MetadataHash = args.BundleOptions.Hash,
                AssemblyName = entitiesKey.AssemblyName,
                AvailableReferences = GetMetadataReferences(args.ReferencedAssemblies),
                Namespace = $"{entitiesKey.Name}.Bundle"
            };

            var result = Validate(new CustomEntityCompilerService().Compile(bundle, compilerOptions));

            return new CustomTypesAssembly
            {
                Key = entitiesKey,
                Bytes = result.Bytes,
                Namespace = compilerOptions.Namespace,
                ProviderName = CustomEntitiesProviderName,
            };
        }

        private static async ValueTask<JitAssemblyCompilerCommand> GetCompilerCommandAsync(CustomTypeGenerateArgs args)
        {
            var entitiesBundle = await args.CreateEntitiesBundleTask();
            var bundleOptionsDto = new BundleOptionsDto
            {
                Hash = args.BundleOptions.Hash,
                BundleName = args.BundleOptions.BundleName,
                EntitiesBundle = entitiesBundle
            };
            return new JitAssemblyCompilerCommand
            {
                BundleOptions = bundleOptionsDto,
                EntityAssemblyKey = args.EntitiesKey,
                ProviderName = CustomEntitiesProviderName
            };
        }

        /// <summary>
        /// Keys references by simple assembly name and skips dynamic assemblies, which have no file
        /// location to load from; two referenced assemblies with the same simple name make
        /// ToDictionary throw ArgumentException.
        /// </summary>
        private static IReadOnlyDictionary<string, MetadataReference> GetMetadataReferences(IReadOnlyCollection<System.Reflection.Assembly> referencedAssemblies)
        {
            return new ReadOnlyDictionary<string, MetadataReference>(
                referencedAssemblies
                    .Where(r => r.GetName().Name != null && !r.IsDynamic)
                    .ToDictionary(r => r.GetName().Name, r => MetadataReference.CreateFromFile(r.Location))
            );
        }

        /// <summary>
        /// Turns an unsuccessful compile into a CompilationErrorException carrying the compiler's
        /// errors, so callers only ever receive successful results.
        /// </summary>
        private static CustomEntityCompilerResult Validate(CustomEntityCompilerResult result)
        {
            if (!result.Success)
            {
                throw new Microsoft.CodeAnalysis.Scripting.CompilationErrorException(
                    "Entity types code generation failed",
                    result.CompilationErrors);
            }
            return result;
        }
    }
}
