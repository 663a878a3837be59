/*
 * Holds the verb name shared by the parser attribute and Program.
 */
namespace UiPath.CodedWorkflowsApiGenerator.CommandLine.Options
{
    public static class CommandLineVerbs
    {
        public const string Generate = "generate";
    }
}
