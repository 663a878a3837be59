using System;
using System.Collections.Concurrent;
using UiPath.Studio.Workflow.Shared.Project.Models;

namespace UiPath.Studio.Workflow.Shared.Project.Services
{
    /// <summary>Keeps the design session handed in for a project until the project opens.</summary>
    public interface IProjectDesignSessionStorage
    {
        /// <summary>Keeps the session under its project's folder; a later one for the same folder replaces it.</summary>
        void Set(ProjectDesignSession session);
    }

    public sealed class ProjectDesignSessionStorage : IProjectDesignSessionStorage
    {
        private readonly ConcurrentDictionary<string, ProjectDesignSession> _sessions =
            new ConcurrentDictionary<string, ProjectDesignSession>(StringComparer.OrdinalIgnoreCase);

        public void Set(ProjectDesignSession session)
        {
            _sessions[session.ProjectPath] = session;
        }
    }
}
