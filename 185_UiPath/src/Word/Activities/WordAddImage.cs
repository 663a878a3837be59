/*
 * Inserts an image into the Word document by passing the ImagePath string as the object to place,
 * leaving validation and placement to the positional base class.
 */
using System.Activities;
using System.Threading.Tasks;

namespace UiPath.Word.Activities
{
    public class WordAddImage : PositionalWordActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("WordAddImage_ImagePathDisplayName")]
        [RequiredArgument]
        public InArgument<string> ImagePath { get; set; }

        public WordAddImage() : base()
        {
        }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
        {
            var path = ImagePath.Get(context);
            return Execute(context, path);
        }
    }
}
