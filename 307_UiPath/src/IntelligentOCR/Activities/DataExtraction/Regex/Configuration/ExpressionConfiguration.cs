/*
 * A regex pattern with its options, used as the row-splitting setting of a table field.
 */
using System.Text.RegularExpressions;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration
{
    internal class ExpressionConfiguration
    {
        public string Expression { get; set; }

        public RegexOptions Options { get; set; }

        public string Model { get; set; }
    }
}
