/*
 * Describes where a cursor should land relative to a target: an anchor Position, Center by
 * default, plus X and Y offsets given as workflow arguments. Owning activities call the
 * CacheMetadata overload for their metadata type so the offsets can be evaluated at run time.
 */
using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Category("Options")]
    public class CursorPosition
    {
        #region Properties

        public InArgument<int> OffsetX { get; set; }

        public InArgument<int> OffsetY { get; set; }
                
        public Position Position { get; set; }
        #endregion

        public CursorPosition()
        {
            OffsetX = new InArgument<int>();
            OffsetY = new InArgument<int>();
            Position = Position.Center;
        }

        #region Methods

        /// <summary>
        /// Declares each non-null offset as an In runtime argument named after its property and
        /// binds it, so the owning code activity can read it through its context. An offset set to
        /// null is left unregistered.
        /// </summary>
        internal void CacheMetadata(CodeActivityMetadata metadata)
        {
            if(OffsetX != null)
            {
                var runtimeArg = new RuntimeArgument("OffsetX", typeof(int), ArgumentDirection.In);
                metadata.AddArgument(runtimeArg);

                metadata.Bind(OffsetX, runtimeArg);
            }

            if (OffsetY != null)
            {
                var runtimeArg = new RuntimeArgument("OffsetY", typeof(int), ArgumentDirection.In);
                metadata.AddArgument(runtimeArg);

                metadata.Bind(OffsetY, runtimeArg);
            }
        }

        /// <summary>
        /// Activities using ActivityMetadata only import the offset expressions as children; an
        /// offset with no expression adds nothing.
        /// </summary>
        internal void CacheMetadata(ActivityMetadata metadata)
        {
            if (OffsetX != null && OffsetX.Expression != null)
            {
                metadata.AddImportedChild(OffsetX.Expression);
            }

            if (OffsetY != null && OffsetY.Expression != null)
            {
                metadata.AddImportedChild(OffsetY.Expression);
            }
        }
        #endregion
    }
}
