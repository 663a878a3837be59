using OmniSharp.MSBuild.Discovery;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Utils;

/// <summary>
/// This hack was added because of a Microsoft.CodeAnalysis incompatibility with MSBuild after VS 17.0.12.
/// The CSharpSolutionFileLoader no longer works because it uses an MSBuild method that has been removed.
/// After searching all of the Microsoft.CodeAnalysis repository, the correct solution is to get this service from the Language Server.
/// https://github.com/dotnet/roslyn/blob/4216df424e06285cb4bc8740665d6162c1579b3f/src/LanguageServer/Microsoft.CodeAnalysis.LanguageServer/VisualStudio/VisualStudioMSBuildLocator.cs#L15
/// There is no way to get the full path from the Language Server so we either have to copy the entire service over or to write a dummy 
/// service to trick the workspace and not attempt the MSBuild discovery.
/// This is only a temporary solution and the discovery service shall be reinstated once the incompatibility has been resolved by releasing a 
/// Microsoft.CodeAnalysis version that is compatible with the current MSBuild used by the VisualStudio.
/// Getting versions list and when the incompatibility was introduced:
/// https://stackoverflow.com/questions/67827791/list-of-all-published-microsoft-codeanalysis-versions
/// https://github.com/dotnet/sdk/issues/38484#issuecomment-1732319840
/// https://github.com/dotnet/msbuild/issues/9456
/// </summary>
internal class DummyMSBuildLocator : IMSBuildLocator
{
    /// <summary>
    /// Always returns the single placeholder instance, so the workspace gets an instance without
    /// running MSBuild discovery.
    /// </summary>
    public ImmutableArray<MSBuildInstance> GetInstances()
    {
        return ImmutableArray.Create(RegisteredInstance);
    }

    /// <summary>
    /// Does nothing, so RegisteredInstance stays the placeholder whatever is passed in.
    /// </summary>
    public void RegisterInstance(MSBuildInstance instance)
    {
    }

    /// <summary>
    /// The placeholder is rooted at this assembly's folder and uses version 0.0 with the DotNetSdk
    /// discovery type.
    /// </summary>
    public MSBuildInstance RegisteredInstance { get; } = new MSBuildInstance("DummyMSBuild", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), new System.Version(), DiscoveryType.DotNetSdk, null, false);
}
