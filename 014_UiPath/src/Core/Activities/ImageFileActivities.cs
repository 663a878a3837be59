using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>Saves an image to a file, in the format that the file's extension names.</summary>
    public class SaveImage : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<Image> Image { get; set; }

        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> FileName { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                Image.Get(context).SaveFile(FileName.Get(context));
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

    /// <summary>Loads an image from a file.</summary>
    public class LoadImage : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> FileName { get; set; }

        [Category("Output")]
        public OutArgument<Image> Image { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var image = new Image();
                image.LoadFile(FileName.Get(context));
                Image.Set(context, image);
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
