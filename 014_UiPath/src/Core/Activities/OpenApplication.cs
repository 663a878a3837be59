using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Starts an application and runs its body in the application's window, which the selector finds (as a window
    /// scope does) within the timeout.
    /// </summary>
    public class OpenApplication : WindowScope
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> FileName { get; set; }

        [Category("Input")]
        public InArgument<string> Arguments { get; set; }

        [Category("Input")]
        public InArgument<string> WorkingDirectory { get; set; }

        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            var startInfo = new ProcessStartInfo(FileName.Get(context), Arguments.Get(context) ?? string.Empty);
            var workingDirectory = WorkingDirectory.Get(context);
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                startInfo.WorkingDirectory = workingDirectory;
            }
            Process.Start(startInfo)?.Dispose();
            return base.ExecuteAsync(context);
        }
    }
}
