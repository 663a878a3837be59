/*
 * Hosts the add-template window and swaps its engine settings area to match the chosen OCR engine.
 * When the engine combo box selection changes, the selected EngineViewModel's name is looked up
 * through the scrape engine filter given to the constructor. That engine's scrape control then
 * becomes the content of EngineConfiguratorControl.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;
using UiPath.OCR.Contracts.Scrape;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views
{
    /// <summary>
    /// AddTemplateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddTemplateWindow : Window
    {
        private readonly IScrapeEngineFilter _scrapeEngineFilter;
        public AddTemplateWindow(IScrapeEngineFilter scrapeEngineFilter)
        {
            Check.NotNull(scrapeEngineFilter, nameof(scrapeEngineFilter));
            _scrapeEngineFilter = scrapeEngineFilter;            
            InitializeComponent();
        }

        /// <summary>
        /// A null selection or an item that is not an EngineViewModel leaves the area untouched; an
        /// engine the filter cannot find clears it, since the null-conditional call yields null
        /// content.
        /// </summary>
        private void OcrEngine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null && comboBox.SelectedItem != null)
            {
                var engine = comboBox.SelectedItem as EngineViewModel;
                if (engine != null)
                {
                    var engineName = engine.EngineName;
                    ScrapeEngineBase engineByName = _scrapeEngineFilter.GetEngineByName(engineName);
                    EngineConfiguratorControl.Content = engineByName?.GetScrapeControl();
                }
            }
        }
    }
}
