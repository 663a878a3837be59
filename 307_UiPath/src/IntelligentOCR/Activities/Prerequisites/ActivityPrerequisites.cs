/*
 * Runs each given prerequisite's Initialize in argument order; an exception stops the remaining
 * ones.
 */
using System.Collections.Generic;

namespace UiPath.IntelligentOCR.Activities.Prerequisites
{
    internal static class ActivityPrerequisites
    {
        public static void Initialize(params IPrerequisite[] prerequisites)
        {
            foreach (var prerequisite in prerequisites)
            {
                prerequisite.Initialize();
            }
        }
    }
}
