/*
 * Designer code-behind for a CSV write activity: it supplies a CSV file filter and, after the view
 * loads, disables name validation in FilePathSelector when the edited item is an AppendCsvFile.
 */
using UiPath.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;

namespace UiPath.CSV.Activities.Design
{
    /// <summary>
    /// Interaction logic for WriteCsvFileDesigner.xaml
    /// </summary>
    public partial class WriteCsvFileDesigner
    {
        public string CSVFilter => Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CSVFilter + "|*.csv";
        public WriteCsvFileDesigner()
        {
            InitializeComponent();
            this.Loaded += WriteCsvFileDesigner_Loaded;
        }

        private void WriteCsvFileDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ModelItem != null)
                {
                    // Only AppendCsvFile items change the selector; any other item type keeps the
                    // selector's default validation.
                    if (this.ModelItem.ItemType == typeof(UiPath.CSV.Activities.AppendCsvFile))
                    {
                        FilePathSelector.ValidateNames = false;
                    }
                }
            }
            catch { }
        }
    }
}
