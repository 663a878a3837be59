/*
 * Carries a document path, the quick fixes for that document, and a flag saying whether the model
 * changed.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis
{
    public class OmnisharpUpdatedEventArgs
    {
        public string DocumentPath { get; set; }
        public List<QuickFix> Fixes { get; set; }
        public bool HasModelChanged { get; set; }
    }
}
