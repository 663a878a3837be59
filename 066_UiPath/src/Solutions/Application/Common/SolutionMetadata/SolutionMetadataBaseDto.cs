/*
 * Carries a package version's descriptive metadata as plain settable properties with no checks.
 * SolutionMetadataResource accepts this type, or any subclass, as its Spec.
 */
namespace UiPath.Solutions.Application.Common.SolutionMetadata;

public class SolutionMetadataBaseDto
{
    public Guid PackageVersionKey { get; set; }
    public string PackageName { get; set; }
    public string PackageVersion { get; set; }
    public string Description { get; set; }
    public string ReleaseNotes { get; set; }
    public string AuthorName { get; set; }
    public string AuthorEmail { get; set; }
    public Guid? ProjectKey { get; set; }
    public string Origin { get; set; }
    public string OriginDetails { get; set; }
    public string Configuration { get; set; }
}
