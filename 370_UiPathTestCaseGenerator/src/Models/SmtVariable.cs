namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// A variable or argument; Type is the full name of its .NET type, such as "System.String".
    /// </summary>
    public class SmtVariable
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public SmtAdvancedRequest AdvancedRequest { get; set; } = new SmtAdvancedRequest();
    }
}
