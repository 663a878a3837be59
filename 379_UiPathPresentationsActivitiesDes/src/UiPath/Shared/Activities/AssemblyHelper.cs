using System;
using System.Activities;
using System.Activities.Presentation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// The activities and activity factories that an activities assembly exports: what the designers' metadata
    /// registers or hides in the toolbox.
    /// </summary>
    internal static class AssemblyHelper
    {
        /// <summary>The exported activity classes; with <paramref name="concreteOnly"/>, none that is abstract.</summary>
        public static IEnumerable<Type> GetExportedActivities(Assembly assembly, bool concreteOnly) =>
            assembly.GetExportedTypes().Where(t => t.IsClass && typeof(Activity).IsAssignableFrom(t) && !(concreteOnly && t.IsAbstract));

        /// <summary>The exported concrete classes that make activities for the toolbox (activity template factories).</summary>
        public static IEnumerable<Type> GetExportedActivityFactories(Assembly assembly) =>
            assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IActivityTemplateFactory).IsAssignableFrom(t));
    }
}
