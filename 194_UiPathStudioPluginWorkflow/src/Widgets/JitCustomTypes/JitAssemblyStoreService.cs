using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.JitCustomTypes.Interfaces;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.StudioCommon.CustomEntities;
using Task = System.Threading.Tasks.Task;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    /// <summary>
    /// Keeps compiled custom type assemblies on disk in one folder per bundle hash, next to the
    /// bundle state and workflow state files that say which folder is current.
    /// </summary>
    internal class JitAssemblyStoreService : IJitAssemblyStoreService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IJitAssemblySchemaWriter _jitAssemblySchemaWriter;
        private readonly IJitAssemblyBundleStateSerializer _jitAssemblyBundleStateSerializer;
        private readonly IJitAssemblyWorkflowStateSerializer _jitAssemblyWorkflowStateSerializer;

        public JitAssemblyStoreService(
            IFileSystem fileSystem,
            IJitAssemblySchemaWriter jitAssemblySchemaWriter,
            IJitAssemblyBundleStateSerializer jitAssemblyBundleStateSerializer,
            IJitAssemblyWorkflowStateSerializer jitAssemblyWorkflowStateSerializer)
        {
            _fileSystem = fileSystem;
            _jitAssemblySchemaWriter = jitAssemblySchemaWriter;
            _jitAssemblyBundleStateSerializer = jitAssemblyBundleStateSerializer;
            _jitAssemblyWorkflowStateSerializer = jitAssemblyWorkflowStateSerializer;
        }

        /// <summary>
        /// Removes previous states of a project containing JitCustomTypes.
        ///
        /// On a PM load, it's not easy to mark obsolete states
        /// because workflowState can't be always retrieved, i.e. when studio breaks unexpectedly.
        /// Removing obsolete assemblies could break the currently loaded project as it can be a change.
        /// </summary>
        public async ValueTask ClearPreviousWorkflowStates(string projectDirectory)
        {
            // Stays null when no workflow state can be read, so the filter below keeps nothing
            // back and every state folder is removed.
            string? currentAssembliesDirectory = null;

            var currentWorkflowState = _jitAssemblyWorkflowStateSerializer.GetWorkflowStateFromDisk(projectDirectory);
            if (currentWorkflowState is not null)
            {
                // Built the same way as the folder TryStoreAssembliesOnDisk writes to, so the
                // equality check below spares exactly the current bundle folder.
                currentAssembliesDirectory = JitAssemblyUtils.GetJitResourcePath(projectDirectory, JitAssemblyUtils.GetDirectoryName(currentWorkflowState.BundleHash));
            }

            var projectResourcesDirectory = JitAssemblyUtils.GetJitAssembliesLocalDirectory(projectDirectory);
            if (!_fileSystem.Directory.Exists(projectResourcesDirectory))
            {
                return;
            }

            // Each delete runs on its own fire-and-forget task, so the method returns before any
            // folder is gone and delete failures never reach the caller.
            _fileSystem.Directory
                .EnumerateDirectories(projectResourcesDirectory)
                .Where(directory => !directory.Equals(currentAssembliesDirectory))
                .ForEach(directory =>
                {
                    Task.Run(() =>
                    {
                        ExceptionMethods.ExecuteWithRetry(() =>
                        {
                            // The Exists check is repeated on every attempt because a previous
                            // attempt or another delete may already have removed the folder.
                            if(_fileSystem.Directory.Exists(directory)) _fileSystem.Directory.Delete(directory, true);
                        }, 10, 500, false);
                    });
                });
        }

        /// <summary>
        /// Read all assemblies from disk, if possible.
        /// Read current workflow state. If it doesn't exist, return empty set. Expects the same project model to be loaded.
        /// Read bundle state from current workflow state. If it doesn't exist, return empty set.
        /// Read Jit assembly schema.
        /// Read each assembly bytes for designer bundle.
        /// Create custom type assemblies wrapper.
        /// Fail fast if any step cannot be executed.
        /// </summary>
        public IEnumerable<CustomTypesAssembly> GetAssembliesFromDisk(string projectDirectory)
        {
            var workflowState = _jitAssemblyWorkflowStateSerializer.GetWorkflowStateFromDisk(projectDirectory);
            if (workflowState is null)
            {
                // Failed to retrieve workflow state.
                // This could happen when studio fails unexpectedly.
                return Enumerable.Empty<CustomTypesAssembly>();
            }

            var bundleState = _jitAssemblyBundleStateSerializer.GetBundleStateFromDisk(projectDirectory, workflowState);
            // A bundle state with a null or empty assembly list is treated like a missing one, so
            // GetAssembliesFromDiskInternal can rely on the list being non-empty.
            if (bundleState is null || bundleState.AssemblyStates?.Any() != true)
            {
                // Failed to retrieve bundle state
                // This could happen when studio fails unexpectedly.
                // Is safe to assume no data to retrieve.
                return Enumerable.Empty<CustomTypesAssembly>();
            }

            // The result is lazy: files are checked and read only when the caller enumerates it,
            // so a FileNotFoundException surfaces then, not here.
            return GetAssembliesFromDiskInternal(projectDirectory, workflowState, bundleState);
        }

        /// <summary>
        /// Creates an existing context directory. Expects context and bundle to be serialized.
        ///
        /// Stores context and bundle and use them when other plugins request bundled type information.
        /// </summary>
        public async ValueTask<IEnumerable<CustomTypesAssembly>> TryStoreAssembliesOnDisk(
            string projectDirectory,
            WorkflowState workflowState,
            IEnumerable<CustomTypesAssembly> assemblies)
        {
            var assembliesDirectoryPath = JitAssemblyUtils.GetJitResourcePath(
                projectDirectory,
                JitAssemblyUtils.GetDirectoryName(workflowState.BundleHash));
            
            // CreateDirectory is a no-op for an existing folder, so this Exists check only skips a
            // call.
            if (!_fileSystem.Directory.Exists(assembliesDirectoryPath))
                _fileSystem.Directory.CreateDirectory(assembliesDirectoryPath);

            foreach (var jitAssembly in assemblies)
            {
                var assemblyFilePath = _fileSystem.Path.Combine(assembliesDirectoryPath,jitAssembly.AssemblyName + ".dll");
                // An existing file is never overwritten, so a folder keyed by the same bundle hash
                // keeps the bytes written first.
                if (!_fileSystem.File.Exists(assemblyFilePath))
                    _fileSystem.File.WriteAllBytes(assemblyFilePath, jitAssembly.Bytes);
            }

            var bundleState = await _jitAssemblyBundleStateSerializer.SaveBundleStateAsync(
                projectDirectory,
                workflowState,
                assemblies
            );
            
            // The workflow state is written after the assemblies and bundle state, so a crash
            // before this point leaves the older state pointing at its own complete folder.
            await _jitAssemblyWorkflowStateSerializer.SaveWorkflowStateAsync(projectDirectory, workflowState);

            return GetAssembliesFromDiskInternal(projectDirectory, workflowState, bundleState);
        }


        /// <summary>
        /// Callers must pass a bundle state with a non-null AssemblyStates, as both null-forgiving
        /// operators below assume.
        /// </summary>
        private IEnumerable<CustomTypesAssembly> GetAssembliesFromDiskInternal(string projectDirectory, WorkflowState workflowState, BundleArchivedState? bundleState)
        {
            var assembliesRootDirectory = JitAssemblyUtils.GetJitResourcePath(projectDirectory, JitAssemblyUtils.GetDirectoryName(workflowState.BundleHash));

            var assemblySchema = _jitAssemblySchemaWriter.GetJitAssemblySchema(projectDirectory);
            // Each assembly state key is an assembly name that must match both a .dll file in the
            // bundle folder and a compiler command in the schema.
            return bundleState!.AssemblyStates!.Select(assemblyState =>
            {
                var assemblyPath = _fileSystem.Path.Combine(assembliesRootDirectory, assemblyState.Key + ".dll");
                
                var jitCompilerCommand = assemblySchema.JitAssemblyCompilerCommands.FirstOrDefault(command =>
                    command.EntityAssemblyKey.AssemblyName.Equals(assemblyState.Key));

                // A missing command is reported as a missing file too, so any mismatch between
                // bundle state and schema fails the whole enumeration.
                if (!_fileSystem.File.Exists(assemblyPath) || jitCompilerCommand == null)
                    throw new FileNotFoundException("Cannot find assembly from path $" + assemblyPath);
                
                return new CustomTypesAssembly()
                {
                    AssemblyPath = assemblyPath,
                    Key = jitCompilerCommand.EntityAssemblyKey,
                    Namespace = assemblyState.Value.Namespace,
                    ProviderName = jitCompilerCommand.ProviderName, 
                    Bytes = _fileSystem.File.ReadAllBytes(assemblyPath)
                };
            });
        }
    }
}
