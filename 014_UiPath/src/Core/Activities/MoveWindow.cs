/*
 * Moves and resizes a window. The four arguments are copied into fields before the base class
 * resolves the window. The action then fills any zero value from the window's current rectangle
 * before calling Move.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class MoveWindow : BaseWindow
    {
        [Category("Input")]
        public InArgument<int> X { get; set; }

        [Category("Input")]
        public InArgument<int> Y { get; set; }

        [Category("Input")]
        public InArgument<int> Width { get; set; }

        [Category("Input")]
        public InArgument<int> Height { get; set; }

        protected int x;
        int _y;
        int _width;
        int _height;

        /// <summary>
        /// The fields have to be filled here because ExecuteWindowAction receives only the window.
        /// They are written before base.ExecuteAsync starts its task.
        /// </summary>
        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            x = X.Get(context);
            _y = Y.Get(context);
            _width = Width.Get(context);
            _height = Height.Get(context);
            
            return base.ExecuteAsync(context, cancellationToken);
        }

        protected override void ExecuteWindowAction(Window window)
        {
            var currentPosition = new UiElement(window).GetPosition();
            // If the window reports no rectangle, nothing is moved.
            if (!currentPosition.Rectangle.HasValue)
                return;
            // Zero means keep the current value; for example, Width 0 on an 800-wide window keeps
            // 800. An explicit position or size of 0 therefore cannot be requested.
            if (_width == 0)
                _width = currentPosition.Rectangle.Value.Width;
            if (_height == 0)
                _height = currentPosition.Rectangle.Value.Height;
            if (x == 0)
                x = currentPosition.Rectangle.Value.Left;
            if (_y == 0)
                _y = currentPosition.Rectangle.Value.Top;
            window.Move(x, _y, _width, _height);
        }

    }
}
