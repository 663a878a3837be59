/*
 * Abstract base for element activities that locate text through a pluggable OCR engine, given the
 * text and an occurrence number.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace UiPath.Core.Activities
{
    public abstract class OCRElementActivity : ElementActivity
    {
        #region Properties
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        [Browsable(false)]
        public ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle,string>>> OCREngine { get; set; }

        #endregion

        #region Protected Methods

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            // A missing engine handler is reported as a validation error, and the base metadata is
            // still gathered.
            if (OCREngine.Handler == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("OCREngine"));
            }
            base.CacheMetadata(metadata);
        }
        #endregion
        public OCRElementActivity()
        {
            // Occurrence starts at 1.
            Occurrence = new InArgument<int>(1);
        }
    }
}
