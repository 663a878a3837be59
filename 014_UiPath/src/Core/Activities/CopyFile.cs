/*
 * Copies one file to a destination path, replacing an existing destination only when Overwrite is
 * set. Any failure, including an existing destination with Overwrite off, is swallowed when
 * ContinueOnError evaluates to true and rethrown otherwise.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities
{
    public class CopyFile : CodeActivity
    {
        [RequiredArgument]
        [Category("From")]
        public InArgument<string> Path { get; set; }

        [RequiredArgument]
        [Category("To")]
        public InArgument<string> Destination { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        [Category("Options")]
        public bool Overwrite { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var path = Path.Get(context);
                var destination = Destination.Get(context);
                File.Copy(path, destination, Overwrite);
            }
            catch
            {
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
