/*
 * Location, name and description for a project copy, all read-only.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.WebProjects.Models;

internal interface IProjectCopyModel
{
    string Location { get; }
    string Name { get; }
    string Description { get; }
}
