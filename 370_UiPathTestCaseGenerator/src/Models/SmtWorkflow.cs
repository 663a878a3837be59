using System.Collections.Generic;

namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// A workflow's variables and arguments by name; the argument lists name entries of Variables.
    /// </summary>
    public class SmtWorkflow
    {
        public string Name { get; set; }

        public Dictionary<string, SmtVariable> Variables { get; } = new Dictionary<string, SmtVariable>();

        public List<string> InputArguments { get; } = new List<string>();

        public List<string> OutputArguments { get; } = new List<string>();

        public List<string> InputOutputArguments { get; } = new List<string>();
    }
}
