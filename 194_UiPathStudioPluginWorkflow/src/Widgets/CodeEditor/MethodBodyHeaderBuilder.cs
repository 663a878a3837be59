/*
 * Builds the hidden text placed before and after the user's code so it reads as the body of a
 * method. Build turns the language id into a fixed name, then lets the C# or VB.NET builder write
 * import lines, a wrapper declaration and a Run signature made from the arguments. Each builder
 * also returns a footer that closes what its prelude opened. Null argument or namespace
 * collections are treated as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Pure-text composer that builds the C# / VB.NET method-body header / footer
/// strings that wrap the user's code in the .NET editor adapters.
/// Unknown languages get an empty header and footer.
/// </summary>
public sealed class MethodBodyHeaderBuilder
{
    public (string Prelude, string Postscript) Build(
        string languageId,
        IReadOnlyList<CodeArgument> arguments,
        IReadOnlyCollection<string> importedNamespaces)
    {
        // Canonicalize trims and lowercases the id, so " C# " becomes "csharp"; a null or
        // unrecognised id gives null and reaches the default branch.
        switch (Canonicalize(languageId))
        {
            case "csharp":
                return BuildCSharp(arguments ?? Array.Empty<CodeArgument>(), importedNamespaces ?? Array.Empty<string>());
            case "vbnet":
                return BuildVisualBasic(arguments ?? Array.Empty<CodeArgument>(), importedNamespaces ?? Array.Empty<string>());
            default:
                return (string.Empty, string.Empty);
        }
    }

    private static string Canonicalize(string languageId)
        => languageId?.Trim().ToLowerInvariant() switch
        {
            "csharp" or "cs" or "c#" => "csharp",
            "vbnet" or "vb.net" or "vb" or "visualbasic" => "vbnet",
            _ => null,
        };

    private static (string Prelude, string Postscript) BuildCSharp(
        IReadOnlyList<CodeArgument> arguments,
        IReadOnlyCollection<string> imports)
    {
        var prelude = new StringBuilder();
        // Null, empty or whitespace-only namespace entries are skipped, so no bare "using ;" line
        // is emitted.
        foreach (var ns in imports.Where(ns => !string.IsNullOrWhiteSpace(ns)))
        {
            prelude.Append("using ").Append(ns).AppendLine(";");
        }

        // Parameters are joined with ", ", so an In argument of type System.String named s yields
        // "Run(System.String s) {"; any other direction adds "ref ".
        prelude
            .Append("namespace UiPath.Code { public class UiPathCodeRunner { ")
            .Append("public static void Run(")
            .Append(string.Join(", ", arguments.Select(a =>
                ToCSharpDirection(a.Direction) + a.FullTypeName + " " + a.Name)))
            .Append(") {\r\n");

        // The three closing braces match the method, class and namespace blocks opened in the
        // prelude.
        const string postscript = "\r\n}}}";
        return (prelude.ToString(), postscript);
    }

    private static (string Prelude, string Postscript) BuildVisualBasic(
        IReadOnlyList<CodeArgument> arguments,
        IReadOnlyCollection<string> imports)
    {
        var prelude = new StringBuilder();
        foreach (var ns in imports.Where(ns => !string.IsNullOrWhiteSpace(ns)))
        {
            prelude.Append("Imports ").AppendLine(ns);
        }

        // The same argument renders as "ByVal s As System.String", and any non-In direction
        // renders as ByRef.
        prelude
            .Append("Module UiPathCodeRunner\r\n")
            .Append("Sub Run(")
            .Append(string.Join(", ", arguments.Select(a =>
                $"{ToVbDirection(a.Direction)} {a.Name} As {a.FullTypeName}")))
            .Append(")\r\n");

        // Closes the Sub and the Module opened in the prelude.
        const string postscript = "\r\nEnd Sub\r\nEnd Module";
        return (prelude.ToString(), postscript);
    }

    private static string ToCSharpDirection(CodeArgumentDirection direction)
        => direction == CodeArgumentDirection.In ? string.Empty : "ref ";

    private static string ToVbDirection(CodeArgumentDirection direction)
        => direction == CodeArgumentDirection.In ? "ByVal" : "ByRef";
}
