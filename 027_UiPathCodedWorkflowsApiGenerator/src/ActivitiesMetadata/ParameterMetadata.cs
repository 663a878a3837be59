/*
 * Describes one method parameter: its generated name, the activity's original property name, CLR
 * type, argument direction, and ordering and default flags.
 */
using UiPath.CodedWorkflowsApiGenerator.Utils;
using System.Activities;
using Microsoft.VisualBasic.Activities;
using System;

namespace UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata
{
    public record ParameterMetadata
    {
        /// <summary>
        /// Used as the C# expression text bound to the argument in the built workflow.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Becomes the workflow property name.
        /// </summary>
        public string OriginalName { get; set; }
        public Type Type { get; set; }
        public ArgumentDirection Direction { get; set; }
        public bool IsRequired { get; set; }
        public int OrderIndex { get; set; }
        public bool HasDefault { get; set; }
    }
}
