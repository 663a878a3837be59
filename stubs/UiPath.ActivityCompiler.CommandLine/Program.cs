// Stand-in for the activity compiler's command line (UiPath.ActivityCompiler.CommandLine.exe), the outside
// program that part 027's generator starts beside itself with `studio --optionsFile FILE` to compile the
// generated wrapper workflows into the API package's assembly. No compiler is here: it reads the options
// file that the generator writes, checks that the workflows and dependencies it names exist, and says what
// it would compile; no assembly or source is written. Exit code 0 when every named file exists, else 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UiPath.ActivityCompiler.CommandLine
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "studio" || args[1] != "--optionsFile")
            {
                Console.Error.WriteLine("Usage: UiPath.ActivityCompiler.CommandLine studio --optionsFile FILE");
                return 1;
            }

            JsonElement options;
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllText(args[2]));
                options = document.RootElement.Clone();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                Console.Error.WriteLine($"Cannot read the options file {args[2]}: {e.Message}");
                return 1;
            }

            var workflows = Names(options, "WorkflowsToCompile");
            var dependencies = Names(options, "Dependencies");
            Console.WriteLine($"Library {Text(options, "LibraryName")} {Text(options, "Version")} from {Text(options, "ProjectDirectory")} into {Text(options, "OutputFolder")}:");
            foreach (var workflow in workflows)
            {
                Console.WriteLine($"  workflow  {workflow}");
            }
            foreach (var dependency in dependencies)
            {
                Console.WriteLine($"  reference {dependency}");
            }

            var missing = workflows.Concat(dependencies).Where(file => !File.Exists(file)).ToList();
            foreach (var file in missing)
            {
                Console.Error.WriteLine($"Not found: {file}");
            }
            if (missing.Count > 0 || workflows.Count == 0)
            {
                Console.Error.WriteLine(workflows.Count == 0 ? "No workflow to compile." : $"{missing.Count} file(s) not found: nothing would be compiled.");
                return 1;
            }

            Console.WriteLine($"Would compile {workflows.Count} workflow(s) against {dependencies.Count} reference(s); this stand-in compiles nothing.");
            return 0;
        }

        private static List<string> Names(JsonElement options, string name) =>
            options.ValueKind == JsonValueKind.Object && options.TryGetProperty(name, out var list) && list.ValueKind == JsonValueKind.Array
                ? list.EnumerateArray().Where(item => item.ValueKind == JsonValueKind.String).Select(item => item.GetString()).ToList()
                : new List<string>();

        private static string Text(JsonElement options, string name) =>
            options.ValueKind == JsonValueKind.Object && options.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String
                ? value.GetString()
                : "(none)";
    }
}
