/*
 * Code-behind for the designer of the activity that replaces a shape with media. It only builds
 * the XAML view.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using UiPath.Presentations.Activities.Properties;
using UiPath.Presentations.PresentationFile.Models;

#pragma warning disable SA1649 // File name should match first type name

namespace UiPath.Presentations.Activities.Design
#pragma warning restore SA1649 // File name should match first type name
{
    public partial class PptDocumentReplaceShapeWithMediaDesigner
    {
        public PptDocumentReplaceShapeWithMediaDesigner()
        {
            // Loads the XAML markup and wires up its named elements.
            this.InitializeComponent();
        }
    }
}
