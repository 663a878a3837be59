/*
 * Designer code-behind for a CSV write activity: it offers a CSV file filter for the path picker
 * and fills ModeComboBox with localized descriptions of the CsvWriteAction values. Once the view
 * has loaded, it turns off name validation in FilePathSelector when the edited item is an
 * AppendWriteCsvFile.
 */
using UiPath.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;

namespace UiPath.CSV.Activities.Design
{
    /// <summary>
    /// Interaction logic for AppendWriteCsvFileDesigner.xaml
    /// </summary>
    public partial class AppendWriteCsvFileDesigner
    {
        /// <summary>
        /// The label and the pattern are joined by a pipe, which is the label|pattern form that
        /// file dialog filters use.
        /// </summary>
        public string CSVFilter => Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CSVFilter + "|*.csv";

        public AppendWriteCsvFileDesigner()
        {
            InitializeComponent();
            this.Loaded += WriteCsvFileDesigner_Loaded;
            UiPath.Excel.Activities.Design.Common.LocalizedComboBox.SetDescriptions<CsvWriteAction>(ModeComboBox);
        }

        private void WriteCsvFileDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ModelItem != null)
                {
                    if (this.ModelItem.ItemType == typeof(UiPath.CSV.Activities.AppendWriteCsvFile))
                    {
                        FilePathSelector.ValidateNames = false;
                    }
                }
            }
            catch { }
        }
    }
}
