/*
 * Contract that checks a project's core and open compatibility and returns a validation string.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Project;

namespace UiPath.Studio.Shell.WebProjects.Services;

internal interface IProjectWebCompatibilityValidator
{
    bool HasCoreCompatibility(IProject project);
    bool HasOpenCompatibility(IProject project);
    string Validate(IProject project);
}
