using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides compile-time access to selected constant values injected by Nerdbank.GitVersioning.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.109.64445")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
	/// <summary>
	/// The version of the assembly.
	/// </summary>
	internal const System.String AssemblyVersion = "1.0.0.0";

	/// <summary>
	/// The informational version of the assembly.
	/// Includes semantic version.
	/// </summary>
	internal const System.String AssemblyInformationalVersion = "1.0.65-beta+3b225d4392";

	/// <summary>
	/// The file version of the assembly.
	/// </summary>
	internal const System.String AssemblyFileVersion = "1.0.65.15138";

	/// <summary>
	/// The title of the assembly.
	/// </summary>
	internal const System.String AssemblyTitle = "UiPath.Services.Authentication";

	/// <summary>
	/// The full git commit ID, if available.
	/// </summary>
	internal const System.String GitCommitId = "3b225d4392134985cafd6b7a978bbdf4d9ddfac7";

	/// <summary>
	/// The author date of the git commit, if available.
	/// </summary>
	internal static readonly System.DateTime GitCommitDate = new System.DateTime(637980489590000000, System.DateTimeKind.Utc);

	/// <summary>
	/// The MSBuild configuration used to build the assembly.
	/// </summary>
	internal const System.String AssemblyConfiguration = "Release";

	/// <summary>
	/// The name assigned to the assembly.
	/// </summary>
	internal const System.String AssemblyName = "UiPath.Services.Authentication";

	/// <summary>
	/// Whether the build is a prerelease build.
	/// </summary>
	internal const System.Boolean IsPrerelease = true;

	/// <summary>
	/// Whether the build is a public release build.
	/// </summary>
	internal const System.Boolean IsPublicRelease = true;

	/// <summary>
	/// The default namespace of the project.
	/// </summary>
	internal const System.String RootNamespace = "UiPath.Services.Authentication";
}
