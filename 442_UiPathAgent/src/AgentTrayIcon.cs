/*
 * Wraps a WinForms NotifyIcon for the tray. It sends left clicks and left double clicks to one
 * callback and right clicks to another. Tooltip and icon can be replaced later through write-only
 * setters. Disposing it disposes the NotifyIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UiPath.Agent.Views;

namespace UiPath.Agent
{
    public class AgentTrayIcon : IDisposable
    {
        private readonly NotifyIcon _notifyIcon;
        private readonly Action _onLeftClickAction;
        private readonly Action _onRightClickAction;

        public AgentTrayIcon(Action onLeftClick, Action onRightClick, string tooltip, Icon icon)
        {
            _onLeftClickAction = onLeftClick;
            _onRightClickAction = onRightClick;

            _notifyIcon = new NotifyIcon();
            _notifyIcon.MouseClick += NotifyIcon_MouseClick;
            _notifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;
            // The icon is made visible before its text and image are set.
            _notifyIcon.Visible = true;
            _notifyIcon.Text = tooltip;
            _notifyIcon.Icon = icon;
        }

        public string Tooltip { set { _notifyIcon.Text = value; } }
        public Icon Icon { set { _notifyIcon.Icon = value; } }

        public void Dispose()
        {
            _notifyIcon.Dispose();
        }

        private void NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left and right buttons are handled; middle and extra buttons do nothing.
            if (e.Button == MouseButtons.Left)
            {
                _onLeftClickAction();
            }
            else if (e.Button == MouseButtons.Right)
            {
                _onRightClickAction();
            }
        }

        /// <summary>
        /// A left double click also runs the left-click action, so double clicking opens the same
        /// thing as a single click.
        /// </summary>
        private void NotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _onLeftClickAction();
            }
        }
    }
}
