/*
 * Reports whether a file or a directory exists at the path, depending on PathType. File.Exists is
 * false for a directory and Directory.Exists is false for a file, so PathType must match the kind
 * of item.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Verifies if the item located at the given path exists 
    /// </summary>
    public class PathExists : CodeActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Path { get; set; }

        [Category("Input")]
        public PathType PathType { get; set; }

        [Category("Output")]
        public OutArgument<bool> Exists { get; set; }
        #region Protected Methods

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                string path = Path.Get(context);
                if (PathType == PathType.File)
                {
                    Exists.Set(context, File.Exists(path));
                }
                else
                {
                    Exists.Set(context, Directory.Exists(path));
                }
            }
            catch
            {
                // Any exception while evaluating or checking the path is reported as the item not
                // existing.
                Exists.Set(context, false);
            }
        }
        #endregion
    }
}
