[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.109.64445")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The version assigned to this assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.890-beta+85936c9a69";

    /// <summary>
    /// The value of <see cref="global::System.Reflection.AssemblyConfigurationAttribute.Configuration"/> for this assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The value of <see cref="global::System.Reflection.AssemblyFileVersionAttribute.Version"/> for this assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.890.34195";

    /// <summary>
    /// The value of <see cref="global::System.Reflection.AssemblyVersionAttribute.Version"/> for this assembly.
    /// </summary>
    internal const string AssemblyVersion = "1.0.0.0";

    /// <summary>
    /// The value of <see cref="global::System.Reflection.AssemblyTitleAttribute.Title"/> for this assembly.
    /// </summary>
    internal const string AssemblyTitle = "UiPath.Platform.Partition.Move";

    /// <summary>
    /// The value of <see cref="global::System.Reflection.AssemblyName.Name"/> for this assembly.
    /// </summary>
    internal const string AssemblyName = "UiPath.Platform.Partition.Move";

    /// <summary>
    /// The value of the <c>$(MSBuildProjectName)</c> property for the project that produced this assembly.
    /// </summary>
    internal const string RootNamespace = "UiPath.Platform.Partition.Move";

    /// <summary>
    /// The date and time of the Git commit recorded as the last commit to modify this project.
    /// </summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638472515000000000, global::System.DateTimeKind.Utc);

    /// <summary>
    /// The Git commit hash of the last commit to modify this project.
    /// </summary>
    internal const string GitCommitId = "85936c9a69a26bd62191d299d8831e3c2a4b225f";

    /// <summary>
    /// A value indicating whether this build is a prerelease.
    /// </summary>
    internal const bool IsPrerelease = true;

    /// <summary>
    /// A value indicating whether this build is from a release build as defined by Nerdbank.GitVersioning.
    /// </summary>
    internal const bool IsPublicRelease = true;
}
