/*
 * Internal window whose code-behind only calls InitializeComponent; it adds no fields, handlers or
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for SelectWordVectorsToImportWindow.xaml
    /// </summary>
    internal partial class SelectWordVectorsToImportWindow
    {
        public SelectWordVectorsToImportWindow()
        {
            this.InitializeComponent();
        }
    }
}
