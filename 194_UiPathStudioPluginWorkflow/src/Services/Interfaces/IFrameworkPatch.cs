using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// A patch of a designer framework method: the method to patch, the static method that runs before
/// or after it, and an id that names the patch.
/// </summary>
public interface IFrameworkPatch
{
    string Id { get; }

    MethodInfo MethodToPatch { get; }

    MethodInfo Patch { get; }

    PatchPosition Position { get; }
}
