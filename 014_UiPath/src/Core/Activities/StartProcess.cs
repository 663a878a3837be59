using System.Activities;
using System.ComponentModel;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    /// <summary>Starts a program or opens a file with its program, with arguments and a working folder.</summary>
    public class StartProcess : CodeActivity
    {
        [RequiredArgument]
        [Category("Target")]
        public InArgument<string> FileName { get; set; }

        [Category("Target")]
        public InArgument<string> Arguments { get; set; }

        [Category("Target")]
        public InArgument<string> WorkingDirectory { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var startInfo = new ProcessStartInfo(FileName.Get(context), Arguments.Get(context) ?? string.Empty);
                var workingDirectory = WorkingDirectory.Get(context);
                if (!string.IsNullOrEmpty(workingDirectory))
                {
                    startInfo.WorkingDirectory = workingDirectory;
                }
                Process.Start(startInfo)?.Dispose();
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
