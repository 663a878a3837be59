/*
 * Creates a file from a folder and a name, either of which may be left out, and closes it at once.
 * File.Create truncates any existing file of that name, so the result is always empty. Validation
 * requires at least one of the two arguments to be bound, and at run time an empty part is skipped
 * rather than combined.
 */
using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities

{
    /// <summary>
    /// UiPath.Core.Activities.CreateFile
    /// </summary>
    public class CreateFile : CodeActivity
    {
        [Category("File")]
        public InArgument<string> Path { get; set; }

        [Category("File")]
        public InArgument<string> Name { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            if (Path == null && Name == null)
                metadata.AddValidationError("Both Path and Name arguments are null. You should specify at least one of them");

            base.CacheMetadata(metadata);
        }

        protected override void Execute(CodeActivityContext context)
        {
            FileStream fileStream = null;
            try
            {
                var path = Path.Get(context);
                var name = Name.Get(context);
                // With no folder, Name alone is the path, so "a.txt" is created relative to the
                // current directory.
                if (string.IsNullOrEmpty(path))
                {
                    fileStream = File.Create(name);
                    return;
                }
                if (string.IsNullOrEmpty(name))
                {
                    fileStream = File.Create(path);
                    return;
                }
                // For example, Path "C:\tmp" and Name "a.txt" give "C:\tmp\a.txt".
                fileStream = File.Create(System.IO.Path.Combine(path, name));
            }
            catch
            {
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                throw;
            }
            finally
            {
                // Runs on the early returns too, closing the handle so that later activities can
                // open the file.
                if (fileStream != null)
                    fileStream.Close();
            }

        }
    }
}
