using System.Collections.Generic;

namespace UiPath.ActivityCompiler.CommandLine.Options
{
    /// <summary>
    /// The options of the activity compiler's "studio" command, handed to it as a JSON file
    /// (--optionsFile).
    /// </summary>
    public class CommandLineOptions
    {
        public string LibraryName { get; set; }
        public string OutputFolder { get; set; }
        public string ProjectDirectory { get; set; }
        public string Version { get; set; }
        public IEnumerable<string> WorkflowsToCompile { get; set; }
        public bool GenerateSources { get; set; }
        public IEnumerable<string> Dependencies { get; set; }
        public bool CompileExpressions { get; set; }
        public bool DebuggableSources { get; set; }
        public IEnumerable<string> PrivateActivities { get; set; }
        public IEnumerable<string> MapperEntries { get; set; }
        public IEnumerable<string> SourceFiles { get; set; }
        public bool EmbedMapperFunction { get; set; }
        public bool UseCompilerV3 { get; set; }
        public string UICultureCode { get; set; }
    }
}
