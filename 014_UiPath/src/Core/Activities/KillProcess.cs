/*
 * Terminates either one Process object or every process with a given name; the two forms are
 * separate overload groups. When killing by name, each process is attempted even if earlier ones
 * fail. All failures are reported together as one AggregateException, which ContinueOnError can
 * suppress.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Kills the selected process  
    /// </summary>
    public class KillProcess : CodeActivity
    {
        #region Public Properties
        /// <summary>
        /// The process name
        /// </summary>
        [Category("Target")]
        [RequiredArgument]
        [OverloadGroup("ProcessName")]
        public InArgument<string> ProcessName { get; set; }

        /// <summary>
        /// The process to kill 
        /// </summary>
        [Category("Target")]
        [RequiredArgument]
        [OverloadGroup("Process")]
        public InArgument<Process> Process { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }
        #endregion

        #region Protected Methods

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                // A bound Process takes precedence; the name is used only when it evaluates to
                // null.
                if (this.Process.Get(context) != null)
                {
                    this.Process.Get(context).Kill();
                }
                else
                {
                    List<Exception> exceptions = new List<Exception>();
                    // The name excludes the extension, so "notepad" matches notepad.exe. If
                    // nothing matches, nothing is killed and no error is raised.
                    foreach (Process p in System.Diagnostics.Process.GetProcessesByName(this.ProcessName.Get(context)))
                    {
                        try
                        {
                            p.Kill();
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(ex);
                        }
                    }
                    // For example, with three matches where one kill fails, the aggregate holds
                    // that one exception while the other two processes are still terminated.
                    if (exceptions.Count > 0)
                    {
                        throw new AggregateException("Encountered errors while trying to kill a process", exceptions);
                    }
                }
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
        #endregion
    }
}
