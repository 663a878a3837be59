using System;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal static class EnumeratorTypeHelper
    {
        /// <summary>
        /// The loop variable's name for an element type: "current" and the type's name without its
        /// generic arity (currentString, currentDataRow, currentList).
        /// </summary>
        public static string GetIteratorNameFromType(Type type)
        {
            if (type == null)
                return "currentItem";
            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
                name = name.Substring(0, tick);
            if (type.IsArray)
                name = type.GetElementType().Name + "Array";
            return name == nameof(Object) ? "currentItem" : "current" + name;
        }
    }
}
