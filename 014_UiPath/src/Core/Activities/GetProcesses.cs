/*
 * Takes a snapshot of every process on the local machine into a Collection for the workflow. The
 * Process objects reflect the moment of the call. When ContinueOnError is true, errors are
 * swallowed and Processes is left unset.
 */
using System.Activities;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.GetProcesses
    /// </summary>
    public class GetProcesses : CodeActivity
    {
        [Category("Output")]
        public OutArgument<Collection<Process>> Processes { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                Processes.Set(context,
                    new Collection<Process>(Process.GetProcesses().ToList()));
            }
            catch
            {
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                throw;
            }
        }
    }
}
