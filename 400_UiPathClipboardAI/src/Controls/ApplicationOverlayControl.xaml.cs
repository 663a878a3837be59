/*
 * Constructor-only code-behind: InitializeComponent loads the control's content from its markup.
 */
using System.Windows;
using UiPath.ClipboardAI.Services;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.ClipboardAI.Controls
{
    partial class ApplicationOverlayControl
    {
        public ApplicationOverlayControl()
        {
            InitializeComponent();
        }
    }
}
