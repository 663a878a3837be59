using System;
using System.Activities;

namespace UiPath.StudioCommon.ActivitiesMetadata
{
    /// <summary>
    /// An argument that a workflow's information file describes, with the placeholder expression text
    /// offered as its default.
    /// </summary>
    public class ArgumentInformation
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public ArgumentDirection Direction { get; set; }

        public bool IsRequired { get; set; }

        public string Placeholder { get; set; }

        /// <summary>The name shown for the argument (its own name when not set).</summary>
        public string DisplayName { get; set; }

        public string Tooltip { get; set; }

        /// <summary>Whether the argument is one of the workflow's own or bound to a connection or an outside value.</summary>
        public ArgumentType ArgumentType { get; set; }

        /// <summary>Whether the argument is shown first, among the main ones.</summary>
        public bool IsPrincipal { get; set; }

        /// <summary>The name of the widget that edits the argument (empty: the default editor).</summary>
        public string Widget { get; set; }
    }

    /// <summary>Where an argument of a workflow's information comes from.</summary>
    public enum ArgumentType
    {
        /// <summary>An argument of the workflow itself.</summary>
        Normal,

        /// <summary>Bound to a connection.</summary>
        Connection,

        /// <summary>Bound to a value outside the workflow.</summary>
        External
    }
}
