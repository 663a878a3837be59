/*
 * Base for every item placed over a page image: it holds one rectangle, and assignments to it go
 * through SetIfChanged.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class BoundedItemViewModel : BaseViewModel
    {
        private Rectangle _bounds;

        public BoundedItemViewModel(Rectangle bounds)
        {
            _bounds = bounds;
        }

        public Rectangle Bounds
        {
            get => _bounds;
            set => SetIfChanged(value, ref _bounds);
        }
    }
}
