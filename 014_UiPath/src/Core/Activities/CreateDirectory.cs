/*
 * Creates a directory at the given path, along with any missing parent directories; an existing
 * directory is not an error. Exceptions are swallowed when ContinueOnError is true and rethrown
 * otherwise.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.CreateDirectory
    /// </summary>
    public class CreateDirectory : CodeActivity
    {
        [Category("Directory")]
        [RequiredArgument]
        public InArgument<string> Path { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var path = Path.Get(context);
                System.IO.Directory.CreateDirectory(path);
            }
            catch
            {
                // ContinueOnError is evaluated only after a failure.
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                throw;
            }
        }
    }
}
