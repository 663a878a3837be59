namespace UiPath.Orchestrator.Packages.Storage
{
    /// <summary>
    /// What names a package version's stored content.
    /// </summary>
    public interface IPackageDefinitionEntity
    {
        string Identifier { get; }

        string NormalizedVersion { get; }
    }
}
