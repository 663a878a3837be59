/*
 * Code-behind for the page hosting the save-copy form, which only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace UiPath.Studio.Shell.WebProjects.Views
{
    [ExcludeFromCodeCoverage]
    public partial class SaveAsProjectPage : UserControl
    {
        /// <summary>
        /// A public constant whose value equals its own name, usable as a shared size group key.
        /// </summary>
        public const string SharedSizeGroup_Labels = "SharedSizeGroup_Labels";

        public SaveAsProjectPage()
        {
            InitializeComponent();
        }
    }
}
