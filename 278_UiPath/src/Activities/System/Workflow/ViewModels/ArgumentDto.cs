/*
 * Data holder for one argument: its name, CLR type, and whether it has a default or is required.
 */
using System;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ArgumentDto
    {
        public string Name { get; set; }

        public global::System.Type Type { get; set; }

        public bool HasDefault { get; set; }

        public bool Required { get; set; }
    }
}
