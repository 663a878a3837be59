using System.Windows.Markup;

namespace UiPath.IntelligentOCR.Activities.Design.Utils
{
    /// <summary>
    /// Parses the cell templates that the configuration windows build from text.
    /// </summary>
    internal static class TemplateUtils
    {
        /// <summary>
        /// A parser context in which the template's unprefixed elements are WPF's and x: is XAML's
        /// own namespace.
        /// </summary>
        public static ParserContext CreateGenericParserContext()
        {
            var context = new ParserContext();
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            return context;
        }
    }
}
