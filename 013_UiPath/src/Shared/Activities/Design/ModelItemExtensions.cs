using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;
using UiPath.Shared.Activities.Design.Extensions;

namespace UiPath.Shared.Activities.Design
{
    internal static class ModelItemExtensions
    {
        /// <summary>
        /// Writes the text into the activity's string input argument only when the argument doesn't already hold
        /// that text, so a designer that listens to the property isn't called again for the same value; true when
        /// it wrote. EscapeValue writes the text as a quoted string expression instead of a literal.
        /// </summary>
        public static bool SetIfChanged(this ModelItem modelItem, string propertyName, string value, SetInArgumentOptions options)
        {
            var property = modelItem?.Properties[propertyName];
            if (property == null)
            {
                return false;
            }

            var current = (property.ComputedValue as InArgument<string>)?.Expression;
            var unchanged = options == SetInArgumentOptions.EscapeValue
                ? (current as VisualBasicValue<string>)?.ExpressionText == Quote(value)
                : current is Literal<string> literal && literal.Value == value;
            if (unchanged)
            {
                return false;
            }

            property.SetValue(options == SetInArgumentOptions.EscapeValue
                ? new InArgument<string>(new VisualBasicValue<string>(Quote(value)))
                : new InArgument<string>(value));
            return true;
        }

        private static string Quote(string value) => value == null ? "Nothing" : "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
