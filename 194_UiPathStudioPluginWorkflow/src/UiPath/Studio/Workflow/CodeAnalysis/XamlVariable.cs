using System.Xaml;

namespace UiPath.Studio.Workflow.CodeAnalysis
{
    /// <summary>
    /// A variable as a workflow file declares it: its XAML type (Variable with its type argument),
    /// its name, and the text of its default value (null when it has none).
    /// </summary>
    public class XamlVariable
    {
        public XamlType Type { get; set; }

        public string Name { get; set; }

        public string DefaultValue { get; set; }
    }
}
