/*
 * Code-behind for the designer of the activity that replaces a shape with a data table. It builds
 * the XAML view and fills the behavior combo box from the TableAppendMode enum.
 */
using UiPath.Presentations.Activities;

#pragma warning disable SA1649 // File name should match first type name

namespace UiPath.Presentations.Activities.Design
#pragma warning restore SA1649 // File name should match first type name
{
    #region
    using System.Activities;
    using System.Activities.Expressions;
    using System.Activities.Presentation.Model;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Win32;

    using UiPath.Activities.Contracts;
    using UiPath.Presentations.Activities.Properties;
    using UiPath.Presentations.PresentationFile.Models;
    using UiPath.Shared.Activities.Design.Localization;
    #endregion

    public partial class PptDocumentReplaceShapeWithDataTableDesigner
    {

        public PptDocumentReplaceShapeWithDataTableDesigner()
        {
            this.InitializeComponent();
            // This must run after InitializeComponent, because BehaviorComboBox is a named XAML
            // element and is only assigned by that call.
            this.BehaviorComboBox.SetDescriptions<TableAppendMode>();
        }
    }
}
