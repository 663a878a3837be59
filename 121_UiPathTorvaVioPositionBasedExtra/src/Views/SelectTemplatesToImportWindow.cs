/*
 * Code-behind for the window that lists templates to select for import; it only loads the layout
 * defined in XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views
{
    /// <summary>
    /// SelectTemplatesToImportWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class SelectTemplatesToImportWindow : Window
    {
        public SelectTemplatesToImportWindow()
        {
            InitializeComponent();
        }
    }
}
