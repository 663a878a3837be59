/*
 * Builds, compiles and registers assemblies that hold a typed DataTable or DataRow class generated
 * from a column schema. InitializeAsync restores a project's assemblies. It takes the ones the
 * repository finds on disk for this provider, or rebuilds each from the JIT schema's compiler
 * commands when there are none. It then stores them and advances the id counter.
 * BuildDynamicEntityAssemblyAsync takes a fresh id, renders a Scriban template through Render, and
 * compiles it in GenerateAssembly. It passes the bytes, plus a compiler command describing the
 * schema, to the repository to load. The id counter and its lock are static, so every instance
 * shares one sequence.
 */
using System.Collections.Immutable;
using System.Data;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;
using Scriban;
using UiPath.DataService.Core.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Helpers;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable;

internal class TypedDataTableGenerator : ITypedDataTableGenerator
{
    /// <summary>
    /// Used to filter repository assemblies and compiler commands, and stamped on every wrapper and
    /// command built here.
    /// </summary>
    private const string TypedDataTableProviderName = "TypedDataTable";
    /// <summary>
    /// Guards _currentId so ids stay unique across instances and threads.
    /// </summary>
    private static object _currentIdGate = new();
    /// <summary>
    /// Last id handed out; GetNextId pre-increments, so the first id after startup is 1.
    /// </summary>
    private static int _currentId;
    private static readonly Version Version = new(1, 0, 0, 0);

    /// <summary>
    /// Each template is loaded once, on the first Render call for that kind.
    /// </summary>
    private static readonly Lazy<Template> LazyDataRowTemplate =
        new(() => TypedDataTableUtils.LoadLazyTypedDataRowTemplate());

    private static readonly Lazy<Template> LazyDataTableTemplate =
        new(() => TypedDataTableUtils.LoadLazyTypedDataTableTemplate());

    private readonly UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces.IJitAssemblyRepository
        _assemblyRepository;

    private readonly IEntitiesCompilerLogger _logger;
    private readonly IProjectWrapper _projectWrapper;

    public TypedDataTableGenerator(IEntitiesCompilerLogger logger,
        UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces.IJitAssemblyRepository assemblyRepository, IProjectWrapper projectWrapper = null)
    {
        _logger = logger;
        // May be null; only BuildDynamicEntityAssemblyAsync needs it, and it throws in that case.
        _projectWrapper = projectWrapper;
        _assemblyRepository = assemblyRepository;
    }


    public async ValueTask InitializeAsync(string projectDirectory,
        IReadOnlyCollection<Assembly> referencedAssemblies)
    {
        // Assemblies already on disk take precedence; the schema rebuild runs only when none match
        // the provider.
        var customTypeAssemblyWrappers = _assemblyRepository.GetAssembliesFromDisk(projectDirectory)
            .Where(assemblyWrapper => assemblyWrapper.ProviderName.Equals(TypedDataTableProviderName)).ToList();

        if (!customTypeAssemblyWrappers.Any())
        {
            var jitAssemblySchema = _assemblyRepository.GetJitAssemblySchema(projectDirectory);

            customTypeAssemblyWrappers = jitAssemblySchema.JitAssemblyCompilerCommands.Where(compilerCommand =>
                    compilerCommand.ProviderName.Equals(TypedDataTableProviderName)).Select(compilerCommand =>
                {
                    // One unreadable command aborts the whole restore with an exception.
                    if (compilerCommand?.TypedDataTableDto == null ||
                        compilerCommand?.TypedDataTableDto.DataType == null)
                        throw new InvalidOperationException("Cannot read JIT Schema Definition");

                    var name = compilerCommand.EntityAssemblyKey.AssemblyName;
                    // Type.GetType returns null for a name it cannot resolve, so an unknown type
                    // name is rebuilt as a DataTable.
                    var kind = Type.GetType(compilerCommand.TypedDataTableDto.DataType) ?? typeof(DataTable);
                    var columns = compilerCommand.TypedDataTableDto.Columns?
                        .Select(column => column.ToDataColumn()).ToList() ?? new List<DataColumn>();

                    // Reuses the stored id and hash, so the rebuilt assembly keeps the name and
                    // key it was saved under.
                    var rawAssembly = GenerateAssembly(kind, compilerCommand.TypedDataTableDto.Id,
                        compilerCommand.TypedDataTableDto.IdRef, compilerCommand.TypedDataTableDto.Hash,
                        compilerCommand.EntityAssemblyKey.AssemblyName, columns, referencedAssemblies);

                    return GenerateAssemblyWrapper(name, compilerCommand.TypedDataTableDto.Hash, rawAssembly);
                })
                .ToList();
        }

        // Runs even when the list is empty.
        await _assemblyRepository.StoreAssembliesAsync(projectDirectory, customTypeAssemblyWrappers);

        // Moves the id counter past the restored assemblies so new names do not reuse an id. For
        // example, restored ids up to 3 while the counter is 1 give a next id of 4. Math.Max keeps a
        // counter that is already higher.
        SetNextId(Math.Max(customTypeAssemblyWrappers.Count, customTypeAssemblyWrappers
            .Select(wrapper => GetIdFromAssemblyName(wrapper.Key?.AssemblyName)).DefaultIfEmpty(0).Max()));
    }

    public async ValueTask<CustomTypesAssembly> BuildDynamicEntityAssemblyAsync(Type kind, string idRef, string hash,
        IReadOnlyList<DataColumn> columns, IReadOnlyCollection<Assembly> referencedAssemblies)
    {
        if (_projectWrapper is null) throw new InvalidOperationException("Cannot determine project directory.");

        var nextId = GetNextId();
        // For example, kind DataTable with id 5 gives "Studio.Generated.TypedDataTable5";
        // GetIdFromAssemblyName later reads the trailing 5 back.
        var assemblyName = $"Studio.Generated.Typed{kind.Name}{nextId}";

        var rawAssembly = GenerateAssembly(kind, nextId, idRef, hash, assemblyName,
            columns, referencedAssemblies);

        var customTypeAssembly = GenerateAssemblyWrapper(assemblyName, hash, rawAssembly);

        // Records everything InitializeAsync needs to rebuild this assembly. The command's hash is
        // recomputed from idRef, kind and columns, while the key keeps the hash argument.
        var jitAssemblyCompilerCommand = new
            JitAssemblyCompilerCommand
            {
                ProviderName = TypedDataTableProviderName,
                EntityAssemblyKey = customTypeAssembly.Key,
                TypedDataTableDto = new TypedDataTableDto
                {
                    Id = nextId,
                    IdRef = idRef,
                    DataType = DataTypeNameHelper.GetName(kind),
                    Hash = TypedDataTableUtils.GetTypedDataTableObjectHash(idRef, kind, columns),
                    Columns = columns.Select(column => DataColumnDto.FromDataColumn(column)).ToList()
                }
            };

        
         return await _assemblyRepository.LoadGeneratedAssemblyAsync(
            _projectWrapper.GetProjectPath(),
            customTypeAssembly,
            jitAssemblyCompilerCommand
        );
    }


    internal byte[] GenerateAssembly(Type kind, int id, string idRef, string hash, string assemblyName,
        IReadOnlyList<DataColumn> schema, IReadOnlyCollection<Assembly> referencedAssemblies, bool debugLog = false)
    {
        // Maps each column object to its property name; the lookup below is keyed by the same
        // column instances.
        var propertyNamesMap = ColumnPropertiesHelper.GetCuratedPropertyNames(schema);

        // Template model: the schema JSON is escaped for embedding, and each column carries its
        // escaped name, property name and type.
        var code = Render(new
        {
            Version = Version,
            Id = id,
            IdRef = idRef,
            Hash = hash,
            Schema = TypedDataTableUtils.EscapeJson(TypedDataTableUtils.GetSchemaJson(schema)),
            Columns = schema.Select(c => new
            {
                Escaped = CSharpConstantHelper.Escape(c.ColumnName),
                PropertyName = propertyNamesMap[c],
                DataType = c.DataType
            }).ToArray()
        }, kind);

        if (debugLog)
            _logger.LogWarning(code);

        // Keyed by simple assembly name. Add throws on a repeated name, and the empty catch
        // swallows it, so the first assembly with a name wins. Assemblies whose Location cannot
        // make a file reference are skipped the same way.
        var systemReferences = new Dictionary<string, MetadataReference>();
        foreach (var assembly in referencedAssemblies)
            try
            {
                systemReferences.Add(assembly.GetName().Name, MetadataReference.CreateFromFile(assembly.Location));
            }
            catch
            {
            }
        var compiler = new TypedDataTableCompiler(_logger, systemReferences);
        // A null result from Compile becomes a CompilationErrorException with an empty diagnostics
        // list.
        return compiler.Compile(new TypedDataTableCompilerParams() { Code = code, AssemblyName = assemblyName })
            ?? throw new CompilationErrorException($"Type {kind.Name} code generation failed", ImmutableArray<Diagnostic>.Empty);
    }

    /// <summary>
    /// Picks the template by exact type match. Subclasses or other kinds throw
    /// NotSupportedException. The renamer passes .NET member names through unchanged instead of
    /// Scriban's default snake_case renaming, so the template uses names such as Columns and
    /// PropertyName.
    /// </summary>
    internal static string Render(object data, Type kind)
    {
        if (kind == typeof(DataRow))
            return LazyDataRowTemplate.Value.Render(data, member => member.Name);
        if (kind == typeof(DataTable))
            return LazyDataTableTemplate.Value.Render(data, member => member.Name);

        throw new NotSupportedException(kind?.FullName);
    }

    private static CustomTypesAssembly GenerateAssemblyWrapper(string assemblyName, string hash, byte[] rawAssembly)
    {
        // Name and AssemblyName are the same value; the namespace is System.Data.
        return new CustomTypesAssembly()
        {
            Bytes = rawAssembly,
            Namespace = typeof(DataTable).Namespace,
            Key = new EntityAssemblyKey
            {
                Hash = hash,
                Name = assemblyName,
                AssemblyName = assemblyName
            },
            ProviderName = TypedDataTableProviderName
        };
    }


    /// <summary>
    /// Pre-increments under the lock, so concurrent callers never get the same id.
    /// </summary>
    private static int GetNextId()
    {
        lock (_currentIdGate)
        {
            return ++_currentId;
        }
    }

    /// <summary>
    /// Parses the trailing digits: "Studio.Generated.TypedDataRow12" gives 12. A name with no
    /// trailing digits gives an empty substring, TryParse fails, and the result is 0; digits too
    /// large for int also give 0.
    /// </summary>
    private static int GetIdFromAssemblyName(string assemblyName)
    {
        if (string.IsNullOrEmpty(assemblyName)) return 0;
        var start = assemblyName.Length;
        while (start > 0 && char.IsDigit(assemblyName[start - 1])) start--;
        return int.TryParse(assemblyName.Substring(start), out var id) ? id : 0;
    }

    /// <summary>
    /// Never lowers the counter, so ids already handed out are not reused.
    /// </summary>
    private static void SetNextId(int maxId)
    {
        lock (_currentIdGate)
        {
            _currentId = Math.Max(maxId, _currentId);
        }
    }
}
