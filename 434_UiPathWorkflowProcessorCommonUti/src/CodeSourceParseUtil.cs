/*
 * Reads C# source files into Roslyn syntax trees and turns a coded workflow's entry point into
 * workflow argument descriptions. GetSourceFileDefinitions reads each path through the injected
 * file system and pairs it with its parsed root, or with null when reading or parsing fails.
 * GetArgumentsFromCodeDocument reads one file with System.IO directly, so errors propagate, finds
 * its entry point, and maps that entry point's arguments to typed argument descriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.ProjectCompiler.Extensions;
using UiPath.Studio.ProjectCompiler.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.WorkflowProcessor.Common.Utils
{
    public static class CodeSourceParseUtil
    {
        public static List<CodeSourceFile> GetSourceFileDefinitions(IFileSystem fileSystem, IEnumerable<string> cSharpSourceFiles)
        {
            // The result holds one entry per input path, in input order, whether or not the file
            // could be read.
            var sourceFileDefinitions = new List<CodeSourceFile>();
            foreach (var codeFile in cSharpSourceFiles)
            {
                try
                {
                    var codeText = fileSystem.File.ReadAllText(codeFile);
                    // Roslyn's ParseText builds a tree even for code with syntax errors, so such
                    // files still get a root here.
                    if (CSharpSyntaxTree.ParseText(codeText).TryGetRoot(out SyntaxNode root))
                    {
                        sourceFileDefinitions.Add(new CodeSourceFile(codeFile, root));
                    }
                    else
                    {
                        sourceFileDefinitions.Add(new CodeSourceFile(codeFile, null));
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as a missing or unreadable file, is swallowed and
                    // recorded as a null root rather than stopping the loop.
                    sourceFileDefinitions.Add(new CodeSourceFile(codeFile, null));
                }
            }

            return sourceFileDefinitions;
        }

        public static bool IsCodeSourceFile(string path)
        {
            // The match is exact and case-sensitive: "Main.cs" gives true, "Main.CS" and "Main"
            // give false.
            return Path.GetExtension(path) == ".cs";
        }

        public static IEnumerable<WorkflowArgumentInfoEx> GetArgumentsFromCodeDocument(string codeDocumentPath)
        {
            return GetArguments(ParseEntryPointFromFile(codeDocumentPath));
        }

        /// <summary>The entry point of the coded workflow in the file; read and parse errors propagate.</summary>
        public static CodedWorkflowWithEntryPoint ParseEntryPointFromFile(string codeDocumentPath) =>
            CSharpSyntaxTree.ParseText(File.ReadAllText(codeDocumentPath)).GetRoot().ParseEntryPoint(codeDocumentPath);

        /// <summary>The arguments of an entry point read from a coded workflow: inputs, then outputs, then in/out arguments.</summary>
        public static IEnumerable<WorkflowArgumentInfoEx> GetArguments(CodedWorkflowWithEntryPoint entryPointData)
        {
            return entryPointData.InArgs.Select(x =>
            {
                // The class's own namespace is added to the file's usings as one more namespace to
                // resolve the type name against.
                var type = TypeResolver.ResolveType(x.TypeInfo.TypeName, entryPointData.Usings
                    .Concat(new List<string> { entryPointData.ClassNamespace }));
                // Inputs are always marked required; HasDefault and DefaultValue come from the
                // default expression's source text, when there is one.
                return new WorkflowArgumentInfoEx(new()
                {
                    Name = x.TypeInfo.IdentifierName,
                    Type = type.AssemblyQualifiedName,
                    Direction = System.Activities.ArgumentDirection.In,
                    Required = true,
                    HasDefault = x.DefaultValueExpression is not null,
                    DefaultValue = x.DefaultValueExpression?.ToString(),
                }, type);
            }).Concat(entryPointData.OutArgs.Where(x => x.TypeName != "void").Select(x =>
            {
                // Out entries whose type name is void were filtered out just above, so a void
                // entry point yields no output argument.
                var type = TypeResolver.ResolveType(x.TypeName, entryPointData.Usings
                    .Concat(new List<string> { entryPointData.ClassNamespace }));
                return new WorkflowArgumentInfoEx(new()
                {
                    Name = x.IdentifierName,
                    Direction = System.Activities.ArgumentDirection.Out,
                    Type = type.AssemblyQualifiedName
                }, type);
            }))
            .Concat(entryPointData.InOutArgs.Select(x =>
            {
                var type = TypeResolver.ResolveType(x.TypeName, entryPointData.Usings
                    .Concat(new List<string> { entryPointData.ClassNamespace }));
                // In/out arguments are marked required and carry no default value information.
                return new WorkflowArgumentInfoEx(new()
                {
                    Name = x.IdentifierName,
                    Direction = System.Activities.ArgumentDirection.InOut,
                    Type = type.AssemblyQualifiedName,
                    Required = true
                }, type);
            }));
        }
    }
}
