namespace UiPath.Orchestrator.Packages.Bindings
{
    /// <summary>
    /// One named value of a package resource: its default, which may be an expression.
    /// </summary>
    public class PackageResourceProperty
    {
        public string DefaultValue { get; set; }

        public bool IsExpression { get; set; }
    }
}
