/*
 * Holds an optional converter that maps a file path and activity id to a ConvertResult. With no
 * converter set, or when the converter returns null, Convert returns the input unchanged with
 * IsHidden false. SetConverter replaces the converter, Reset removes it, and HasConverter reports
 * whether one is set.
 */
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;
using System;
using System.Text;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Common.Services
{
    public class ConvertResult
    {
        public ConvertResult(string workflow, string activityId)
        {
            Workflow = workflow;
            ActivityId = activityId;
        }

        public string Workflow { get; set; }

        public string ActivityId { get; set; }

        public bool IsHidden { get; set; }
    }

    public class WorkflowContextConverterService : IWorkflowContextConverterService
    {
        private IWorkflowContextConverter _converter;

        public bool HasConverter => _converter != null;

        public ConvertResult Convert((string FilePath, string ActivityId) input)
        {
            return _converter?.Convert(input) ?? new ConvertResult(input.FilePath, input.ActivityId);
        }

        public void SetConverter(IWorkflowContextConverter converter)
        {
            _converter = converter;
        }

        public void Reset()
        {
            _converter = null;
        }
    }
}
