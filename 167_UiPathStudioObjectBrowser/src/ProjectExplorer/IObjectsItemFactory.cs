/*
 * Marks a project item factory for object items, with a delegate that creates one per project.
 */
using System;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public interface IObjectsItemFactory : IProjectItemFactory
    {
        #region Delegate declaration

        public delegate IObjectsItemFactory Factory(IProject project);

        #endregion
    }
}
