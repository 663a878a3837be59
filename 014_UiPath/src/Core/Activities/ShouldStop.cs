/*
 * Reports whether the robot should stop. A List<bool> workflow extension decides through its first
 * element when it is present and not empty; otherwise the ShouldStop app setting is parsed as a
 * boolean.
 */
using System;
using System.Activities;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Checks if the robot calls should be stopped
    /// </summary>
    public class ShouldStop : CodeActivity<bool>
    {
        protected override bool Execute(CodeActivityContext context)
        {
            var extension = context.GetExtension<List<bool>>();

            if(extension == null || extension.Count == 0)
            {
                return Boolean.Parse(ConfigurationManager.AppSettings["ShouldStop"]);
            }

            return extension.FirstOrDefault();
        }
    }
}
