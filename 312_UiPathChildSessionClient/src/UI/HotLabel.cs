using System.Drawing;
using System.Windows.Forms;

namespace UiPath.ChildSession.Client.UI
{
    /// <summary>
    /// Label that behaves like a hyperlink (can change colors on mouse-in)
    /// </summary>
    internal class HotLabel : Label
    {
        /// <summary>
        /// Both colours start at the default, so a label with neither set keeps its colour on
        /// hover.
        /// </summary>
        private Color _coldForeColor = Control.DefaultForeColor;
        private Color _hotForeColor = Control.DefaultForeColor;
        private bool _isHot;

        /// <summary>
        /// ForeColor when not hot
        /// </summary>
        public Color ColdForeColor
        {
            get => _coldForeColor;
            set
            {
                _coldForeColor = value;
                // Setting a colour is applied at once only when it matches the current hover
                // state.
                if (!IsHot) ForeColor = value;
            }
        }
        /// <summary>
        /// ForeColor when hot (mouse-in)
        /// </summary>
        public Color HotForeColor
        {
            get => _hotForeColor;
            set
            {
                _hotForeColor = value;
                if (IsHot) ForeColor = value;
            }
        }

        public HotLabel()
        {
            MouseEnter += (_, __) => IsHot = true;
            MouseLeave += (_, __) => IsHot = false;
        }

        private bool IsHot
        {
            get => _isHot;
            set
            {
                _isHot = value;
                // Every hover change rewrites ForeColor, so setting ForeColor directly is lost on
                // the next enter or leave.
                ForeColor = value ? HotForeColor : ColdForeColor;
            }
        }
    }
}
