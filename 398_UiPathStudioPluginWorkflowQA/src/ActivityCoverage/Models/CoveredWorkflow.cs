/*
 * Tree nodes for the coverage view. A workflow node keeps its children in a plain list that
 * callers add to, remove from and clear. The test-case node reuses that behaviour unchanged and
 * also marks itself as a covering test case. Parent is never set in this code, and syncing does
 * nothing.
 */
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models
{
    internal class CoveredWorkflow : ICoveredWorkflow
    {
        protected List<ICoveredWorkflow> _children = new List<ICoveredWorkflow>();

        public CoveredWorkflow(string name = "", string path = "") 
        {
            Name = name;
            Path = path;
        }

        public string Path { get; private set; }

        public IEnumerable<string> ActivityIds { get; set; }

        public string Name { get; protected set; }

        public ICoveredWorkflow Parent { get; protected set; }

        public void AddChild(ICoveredWorkflow child)
        {
            _children.Add(child);
        }

        public void ClearChildren()
        {
            _children.Clear();
        }

        /// <summary>
        /// The refresh flag is ignored and the live list is returned, so later AddChild or
        /// RemoveChild calls show through it.
        /// </summary>
        public IReadOnlyCollection<ICoveredWorkflow> GetChildren(bool refresh = false)
        {
            return _children;
        }

        public void RemoveChild(ICoveredWorkflow child)
        {
            _children.Remove(child);
        }

        public void SyncItem(ICoveredWorkflow otherItem)
        {
            // Not implemented
        }
    }

    internal class CoveringTestCase : CoveredWorkflow, ICoveringTestCase
    {
        public CoveringTestCase(string name = "", string path = "") : base(name, path)
        {
        }
    }
}
