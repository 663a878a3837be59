/*
 * Serializable description of a variable: its name, expression source text and expression type.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow
{
    [Serializable]
    public class VariableModel
    {
        public string ExpressionText { get; set; }

        public Type ExpressionType { get; set; }

        public string Name { get; set; }
    }
}
