/*
 * Compiles one C# source string into an in-memory library with Roslyn and returns the image bytes,
 * or null. References come from a fixed set of runtime assemblies, each matched by simple name to
 * a MetadataReference the caller supplies. A missing entry raises an exception instead of
 * producing a partial compile. When a compile fails, its diagnostics are logged and null is
 * returned. CompileAsync only wraps the synchronous result in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using UiPath.DataService.Core.Services;

namespace UiPath.StudioCommon.CustomEntities
{
    /// <summary>
    /// AssemblyName names the emitted assembly, and Code holds the complete source text to compile.
    /// </summary>
    public record TypedDataTableCompilerParams
    {
        public string AssemblyName { get; init; }
        public string Code { get; init; }
    }

    public class TypedDataTableCompiler
    {
        /// <summary>
        /// Keyed by simple assembly name, such as "System.Runtime". It must contain an entry for
        /// every assembly GetReferencedAssemblies returns, including Newtonsoft.Json.
        /// </summary>
        private readonly IReadOnlyDictionary<string, MetadataReference> _availableReferences;
        private readonly CSharpCompilationOptions _compilationOptions;
        private readonly IEntitiesCompilerLogger _logger;

        public TypedDataTableCompiler(IEntitiesCompilerLogger logger, IReadOnlyDictionary<string, MetadataReference> availableReferences)
        {
            _logger = logger;
            _availableReferences = availableReferences;

            // Setting the general diagnostic option to Suppress silences warnings, so the
            // diagnostics logged after a failed emit are errors.
            _compilationOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                                  .WithOptimizationLevel(OptimizationLevel.Release)
                                  .WithPlatform(Microsoft.CodeAnalysis.Platform.AnyCpu)
                                  .WithNullableContextOptions(NullableContextOptions.Enable)
                                  .WithGeneralDiagnosticOption(ReportDiagnostic.Suppress);
        }

        public Task<byte[]> CompileAsync(TypedDataTableCompilerParams compilerParams)
        {
            // The work runs synchronously on the caller's thread, and the task is already
            // completed when it is returned.
            return Task.FromResult(Compile(compilerParams));
        }

        public byte[] Compile(TypedDataTableCompilerParams compilerParams)
        {
            var code = compilerParams.Code;
            // Null or empty code returns null without logging anything, which callers cannot tell
            // apart from a failed compile.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            // The source is always parsed as C# 8.
            var parseOptions = new CSharpParseOptions(LanguageVersion.CSharp8, DocumentationMode.Parse, SourceCodeKind.Regular);

            var compilation = CSharpCompilation.Create(
                compilerParams.AssemblyName,
                new[] { CSharpSyntaxTree.ParseText(code, parseOptions) },
                GetReferencedAssemblies()
                    .Select(clrAssembly =>
                    {
                        // A reference is looked up by simple name only, so version and culture
                        // play no part in picking the MetadataReference.
                        var name = clrAssembly.GetName().Name;
                        if (name == null)
                        {
                            throw new ArgumentNullException(nameof(clrAssembly));
                        }

                        _availableReferences.TryGetValue(name, out var metadataReference);
                        if (metadataReference == null)
                        {
                            throw new ArgumentException($"{name} not found in available references.");
                        }

                        return metadataReference;
                    }),
                _compilationOptions);
            using var stream = new MemoryStream();
            // The PE image is written to memory, and on success the whole buffer is returned as a
            // byte array.
            EmitResult result = compilation.Emit(stream);

            if (result.Success)
            {
                return stream.ToArray();
            }
            // Diagnostics promoted from warnings are filtered out, and each remaining one becomes
            // one line of text.
            var errors = result.Diagnostics.Where(e => !e.IsWarningAsError)
                .Select(e => e.ToString())
                .ToList();

            if (errors.Any())
            {
                // The message is the prefix "TypedDataTableCompiler.Compile: " followed by each
                // diagnostic on its own line.
                var loggedError = $"{nameof(TypedDataTableCompiler)}.{nameof(Compile)}: {errors.Aggregate(new StringBuilder(), (sb, e) => sb.AppendLine(e))}";
                _logger.LogError(loggedError);
            }

            return null;
        }

        /// <summary>
        /// All C#/CLR specific assemblies must be explicitly referenced.
        /// </summary>
        internal static IEnumerable<Assembly> GetReferencedAssemblies()
        {
            // Several of these types can live in the same assembly, and the HashSet keeps each
            // assembly only once so no reference is added twice. netstandard and System.Runtime
            // are loaded by name because no type is used to reach them.
            return new HashSet<Assembly>
            {
                typeof(System.Guid).GetTypeInfo().Assembly,
                typeof(object).GetTypeInfo().Assembly,
                typeof(DataTable).GetTypeInfo().Assembly,
                typeof(System.Data.Common.DataColumnMappingCollection).GetTypeInfo().Assembly,
                typeof(System.ComponentModel.TypeConverter).GetTypeInfo().Assembly,
                typeof(System.ComponentModel.MarshalByValueComponent).GetTypeInfo().Assembly,
                typeof(Newtonsoft.Json.JsonIgnoreAttribute).GetTypeInfo().Assembly,
                typeof(System.Data.DataTableExtensions).GetTypeInfo().Assembly,
                typeof(System.Linq.Enumerable).GetTypeInfo().Assembly,
                typeof(System.Reflection.AssemblyMetadataAttribute).GetTypeInfo().Assembly,
                typeof(System.ComponentModel.DataAnnotations.Schema.ColumnAttribute).GetTypeInfo().Assembly,
                Assembly.Load("netstandard"),
                Assembly.Load("System.Runtime")
            };
        }
    }
}
