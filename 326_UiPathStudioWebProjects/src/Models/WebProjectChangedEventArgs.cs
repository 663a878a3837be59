/*
 * Event data naming a local project path and its web project; IsWebProject is computed on each
 * read, so it follows later changes to WebProject.
 */
using System;

namespace UiPath.Studio.WebProjects.Models
{
    public sealed class WebProjectChangedEventArgs : EventArgs
    {
        public WebProjectChangedEventArgs(string projectPath, WebProject webProject)
        {
            ProjectPath = projectPath;
            WebProject = webProject;
        }

        public string ProjectPath { set; get; }
        public WebProject WebProject { set; get; }
        public bool IsWebProject => WebProject != null;
    }
}
