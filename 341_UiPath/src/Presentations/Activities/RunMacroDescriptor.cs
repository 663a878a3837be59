using System.Collections.Generic;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Auxiliary class containing parameters to run macro.
    /// </summary>
    public class RunMacroDescriptor
    {
        /// <summary>
        /// Arguments to be run upon macro execution
        /// </summary>
        public List<object> Arguments { get; } = new List<object>();
    }
}
