/*
 * Keeps a design-time compiled assembly of the project's C# sources current for the designers.
 * Initialization runs once in the background: it loads the syntax language, queues every existing
 * .cs project file into the project assembly, prepares the code builder and compiles. Afterwards a
 * file watcher marks changed sources dirty and starts a one-shot timer. When the timer fires, or
 * when a caller asks for references or the assembly, a compile runs if the cache is dirty. Each
 * new assembly is handed to every open designer on the dispatcher.
 */
using System.Collections.Immutable;
using System.IO.Abstractions;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Utility;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using RWS = System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services
{
    /// <summary>
    /// Registered in the static repository under ICSharpDesignBuildService when constructed, so
    /// code without injection can reach it.
    /// </summary>
    internal class CSharpDesignBuildService : ICSharpDesignBuildService, IDesignBuildService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IDesignerRepository _designerRepository;
        private readonly IDesignTimeCodeBuilderService _designTimeCodeBuilderService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IDesignTimeCompilerService _designTimeCompilerService;

        /// <summary>
        /// The running background compile, cleared by its own continuation when it ends; access is
        /// guarded by _compilerLock.
        /// </summary>
        private Task _compilationTask;
        private DesignBuildConfig _designBuildConfig;
        private IProjectAssembly _projectAssembly;
        private FileSystemWatcherBase _watcher;
        private ISyntaxLanguage _syntaxLanguage;
        /// <summary>
        /// Null until BeginInitialization starts work; once set it is never reset, so
        /// initialization starts at most once.
        /// </summary>
        private Task _initializationTask;
        private readonly object _watcherLock = new();
        private readonly object _initLock = new();
        private readonly object _compilerLock = new();
        /// <summary>
        /// One-shot timer: each Start gives at most one Elapsed callback after CompilationInterval
        /// milliseconds.
        /// </summary>
        private readonly System.Timers.Timer _timer = new() { AutoReset = false };
        private CancellationTokenSource _cancellationTokenSource = new();

        public CSharpDesignBuildService(
            IFileSystem fileSystem,
            IDesignTimeCodeBuilderService designTimeCodeBuilderService,
            IDispatcherService dispatcherService,
            IProjectWrapper projectWrapper,
            IDesignerRepository designerRepository,
            IDesignTimeCompilerService designTimeCompilerService)
        {
            _fileSystem = fileSystem;
            _projectWrapper = projectWrapper;
            _designerRepository = designerRepository;
            _designTimeCodeBuilderService = designTimeCodeBuilderService;
            _dispatcherService = dispatcherService;
            _designTimeCompilerService = designTimeCompilerService;
            // Only the first instance registered under this type is kept; later instances are
            // ignored by the repository.
            DesignBuildRepositoryService.RegisterService<ICSharpDesignBuildService>(this);
        }

        public DesignTimeAssemblyCompilationCache AssemblyCompilationCache
            => _designTimeCompilerService.AssemblyCompilationCache;

        public void BeginInitialization(Lazy<Task<ISyntaxLanguage>> syntaxLanguageGetter, DesignBuildConfig config = null)
        {
            // The config is replaced on every call, even when initialization has already run, so
            // later calls still change the interval and language version reads.
            _designBuildConfig = config ?? DesignBuildConfig.Default;
            if (IsInitialized || IsInitializing)
                return;
            
            lock (_initLock)
            {
                // Second check under the lock so two concurrent callers cannot both start
                // initialization.
                if (IsInitialized || IsInitializing)
                    return;
                
                // The watcher and timer are wired before the background task, but Watcher_Changed
                // ignores events until the task has completed.
                ConfigureFileWatcher();
                ConfigureTimers();
                _initializationTask = Task.Run(async () =>
                {
                    var language = await syntaxLanguageGetter.Value;
                    _syntaxLanguage = language;
                    _projectAssembly = _syntaxLanguage.GetService<IProjectAssembly>();

                    //It is mandatory to have all source files are in the assembly source files.
                    //The design build is based on the assembly built. so if a class is not in the assembly
                    //the intellisense would not find it.
                    //There is a reason that some files are not in the assembly by default: the auto-complition works better this way!
                    await EnsureAllSourcesAreQueued(_syntaxLanguage);

                    _designTimeCodeBuilderService.Initialize(_projectAssembly, LanguageVersion);

                    // The first build is part of initialization, so IsInitialized turns true only
                    // after it completes.
                    await CompileInternal();
                });
            }
        }

        /// <summary>
        /// Milliseconds for the compile timer; -1 when no config has been set.
        /// </summary>
        public double CompilationInterval => _designBuildConfig?.CompilationInterval ?? -1;

        /// <summary>
        /// Falls back to int.MaxValue, which is Roslyn's LanguageVersion.Latest.
        /// </summary>
        public LanguageVersion LanguageVersion => _designBuildConfig?.LanguageVersion ?? (LanguageVersion)int.MaxValue;

        /// <summary>
        /// Returns the references of the last good build, or none if not initialized, never
        /// compiled successfully, or the last build had errors; a dirty cache also starts a
        /// background compile without waiting for it.
        /// </summary>
        public IEnumerable<MetadataReference> GetAssemblyMetadataReferences()
        {
            if(!IsInitialized)
            {
                return Enumerable.Empty<MetadataReference>();
            }

            if (ShouldBeginCompilation())
            {
                BeginCompiling();
            }

            // True once a compile has succeeded, since the cache keeps DateTime.MinValue until
            // then.
            bool isNeverCompiledForFirstTune = AssemblyCompilationCache.LastSuccesfullyCompiled != DateTime.MinValue;

            if (!AssemblyCompilationCache.HasErrors && isNeverCompiledForFirstTune)
            {
                return AssemblyCompilationCache.AssemblyMetadataReferences;
            }

            return Enumerable.Empty<MetadataReference>();
        }

        public bool IsInitialized => _initializationTask != null && _initializationTask.Status == TaskStatus.RanToCompletion;

        /// <summary>
        /// Unlike GetAssemblyMetadataReferences, this waits: it awaits a pending initialization, or
        /// compiles inline when sources are dirty.
        /// </summary>
        public async Task LoadDesignTimeAssembly()
        {
            if (_initializationTask == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                // The initialization ends with a build.
                await _initializationTask;
                return;
            }

            if (ShouldBeginCompilation())
            {
                await CompileInternal();
            }
        }

        /// <summary>
        /// Also true after the task has finished or faulted, so it means "initialization was
        /// started".
        /// </summary>
        private bool IsInitializing => _initializationTask != null;

        /// <summary>
        /// Starts a background compile unless one is already running; the compile also runs a
        /// second time when the timer or a reference request finds the cache still dirty.
        /// </summary>
        private void BeginCompiling()
        {
            if (_compilationTask != null)
                return;

            // a compilation is currently in place, cancel it.
            if(_compilationTask != null)
                _cancellationTokenSource.Cancel();

            lock (_compilerLock)
            {
                if (_compilationTask != null)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource = new();
                }
                
                Task compilationTask = null;
                // The stored task is the continuation, which only clears the field if it still
                // points to itself, so a newer compile started meanwhile is not forgotten.
                compilationTask = _compilationTask = Task.Run(() => CompileInternal(), _cancellationTokenSource.Token).ContinueWith(t =>
                {
                    lock (_compilerLock)
                    {
                        if (_compilationTask == compilationTask)
                        {
                            _compilationTask = null;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Nothing compiles before the project assembly exists or while no source change has marked
        /// the cache dirty.
        /// </summary>
        private bool ShouldBeginCompilation()
        {
            return _projectAssembly != null && AssemblyCompilationCache.IsDirty;
        }

        private async Task CompileInternal()
        {
            // Takes the builder's trees at the start; edits arriving during the compile mark the
            // cache dirty again for a later build.
            var sourceSyntaxTreesBeforeUpdate = _designTimeCodeBuilderService.GetSyntaxTrees();

            await _designTimeCompilerService.CompileAsync(
                sourceSyntaxTreesBeforeUpdate,
                (previousAssembly, newAssembly) => _dispatcherService.InvokeAsync(async () =>
                {
                    foreach(var designer in _designerRepository.GetAllDesigners())
                    {
                        await designer.ReplaceAssembly(previousAssembly, newAssembly);
                    }
                })
            );
        }

        private void ConfigureFileWatcher()
        {
            // Watches .cs files under the project folder and all subfolders; renames get their own
            // handler.
            _watcher = (FileSystemWatcherBase)_fileSystem.FileSystemWatcher.New(_projectWrapper.GetProjectPath());
            _watcher.Filter = "*.cs";
            _watcher.Changed += Watcher_Changed;
            _watcher.Created += Watcher_Changed;
            _watcher.Deleted += Watcher_Changed;
            _watcher.Renamed += Watcher_Renamed;
            _watcher.IncludeSubdirectories = true;
            _watcher.EnableRaisingEvents = true;
        }

        private void ConfigureTimers()
        {
            _timer.Interval = CompilationInterval;
            _timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Adds every existing project file whose extension is exactly ".cs" to the syntax language
        /// so intellisense sees all classes.
        /// </summary>
        private async Task EnsureAllSourcesAreQueued(ISyntaxLanguage syntaxLanguage)
        {
            var csFiles = (await _projectWrapper.GetAllProjectFiles())
                .Where(file => _fileSystem.File.Exists(file) && _fileSystem.Path.GetExtension(file) == ".cs")
                .ToList();

            syntaxLanguage.QueueFilesOnSyntaxLanguage(csFiles);
        }

        private void Watcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            if(!IsInitialized) return;

            // Names starting with "~" are skipped entirely and do not trigger a compile.
            if(e.Name.StartsWith("~")) return;

            // Changes are handled one at a time under the lock; events keep being raised meanwhile.
            lock (_watcherLock)
            {
                var includedInCompilation = _designTimeCodeBuilderService.IsIncludedInCompilation(e.FullPath);

                // Untracked files pass only if they are source files and not being deleted; a
                // deleted untracked file has nothing to remove.
                if (!includedInCompilation && (e.ChangeType == System.IO.WatcherChangeTypes.Deleted || !_designTimeCodeBuilderService.IsSourceFile(e.FullPath)))
                {
                    return;
                }

                try
                {
                    if (e.ChangeType == System.IO.WatcherChangeTypes.Deleted)
                    {
                        // Rechecked under the lock since a prior event may already have removed
                        // the file.
                        if (_designTimeCodeBuilderService.IsIncludedInCompilation(e.FullPath))
                        {
                            _designTimeCodeBuilderService.Remove(e.FullPath);
                            _projectAssembly.SourceFiles.Remove(e.FullPath);
                        }
                    }

                    // An untracked source file that changed is added like a new one, not just
                    // marked dirty.
                    if (e.ChangeType == System.IO.WatcherChangeTypes.Created || !includedInCompilation)
                    {
                        _designTimeCodeBuilderService.Add(e.FullPath);
                        _projectAssembly.SourceFiles.QueueFile(_syntaxLanguage, e.FullPath);
                    }
                    else if (e.ChangeType == System.IO.WatcherChangeTypes.Changed)
                    {
                        _designTimeCodeBuilderService.MarkDirty(e.FullPath);
                    }
                }
                finally
                {
                    // Runs even if an update throws, so the cache is marked dirty and a compile is
                    // scheduled for every handled event.
                    AssemblyCompilationCache.IsDirty = true;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// A rename becomes a delete of the old path then a create of the new path, so the old
        /// entry drops out and the new one is added if it counts as a source file.
        /// </summary>
        private void Watcher_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            Watcher_Changed(sender, new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Deleted,
                _fileSystem.Path.GetDirectoryName(e.OldFullPath), _fileSystem.Path.GetFileName(e.OldFullPath)));
            Watcher_Changed(sender, new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Created,
                _fileSystem.Path.GetDirectoryName(e.FullPath), _fileSystem.Path.GetFileName(e.FullPath)));
        }

        /// <summary>
        /// Fires once per timer start on a pool thread and starts a background compile only if
        /// changes are still pending.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (ShouldBeginCompilation())
            {
                BeginCompiling();
            }
        }
    }
}
