/*
 * Deletes the item at a path, whether it is a file or a directory; a directory is removed with all
 * its contents. Any failure, including a missing path, is swallowed when ContinueOnError is true.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;
namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.Delete
    /// </summary>
    public class Delete : CodeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> Path { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var path = Path.Get(context);
                // GetAttributes throws for a path that does not exist, so a missing item counts as
                // a failure.
                if (File.GetAttributes(path).HasFlag(FileAttributes.Directory))
                {
                    Directory.Delete(path, true);
                    return;
                }
                File.Delete(path);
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
