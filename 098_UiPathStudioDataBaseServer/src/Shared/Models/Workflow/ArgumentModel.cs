using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow
{
    /// <summary>
    /// A parsed argument: its declared and display names, type name, direction and expression.
    /// </summary>
    public class ArgumentModel : IArgumentModel, IMemberModelInternal
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        public ArgumentDirection Direction { get; set; }

        public string DefaultValue { get; set; }

        public string DefinedExpression { get; set; }

        public bool HasLiteralExpression { get; set; }
    }
}
