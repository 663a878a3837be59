/*
 * Moves a file, appending the source file name when the destination is an existing folder. If the
 * move fails with an IOException and Overwrite is set, an existing destination file is deleted and
 * the move is tried once more. Other failures follow the ContinueOnError rule.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities
{
    public class MoveFile : CodeActivity
    {
        [RequiredArgument]
        [Category("From")]
        public InArgument<string> Path { get; set; }

        [RequiredArgument]
        [Category("To")]
        public InArgument<string> Destination { get; set; }

        [Category("Options")]
        public bool Overwrite { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        #region Protected Members
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                string destination = Destination.Get(context);
                string sourcePath = Path.Get(context);

                if (Directory.Exists(destination))
                {
                    // For example, Destination "C:\out" and Path "C:\in\a.txt" become
                    // "C:\out\a.txt".
                    destination = System.IO.Path.Combine(destination, System.IO.Path.GetFileName(sourcePath));
                }


                try
                {
                    File.Move(sourcePath, destination);
                }
                catch (IOException)
                {
                    // Both files must exist, so an IOException with another cause, such as a
                    // missing source, is rethrown instead of deleting anything.
                    if (Overwrite && File.Exists(destination) && File.Exists(sourcePath))
                    {
                        File.Delete(destination);
                        File.Move(sourcePath, destination);
                    }
                    else
                    {
                        throw;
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
