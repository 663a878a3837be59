using Antlr4.StringTemplate;

namespace UiPath.Shared
{
    /// <summary>
    /// A StringTemplate 4 template with angle-bracket expressions: attributes are set with Add and the
    /// text is produced by Render.
    /// </summary>
    public sealed class StringTemplate : Template
    {
        public StringTemplate(string template) : base(template)
        {
        }
    }
}
