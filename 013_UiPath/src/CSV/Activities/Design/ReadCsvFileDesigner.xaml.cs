/*
 * Designer code-behind for a CSV read activity that only exposes a CSV file filter for its path
 * picker.
 */
namespace UiPath.CSV.Activities.Design
{
    /// <summary>
    /// Interaction logic for ReadCsvFileDesigner.xaml
    /// </summary>
    public partial class ReadCsvFileDesigner
    {
        public string CSVFilter => Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CSVFilter + "|*.csv";
        public ReadCsvFileDesigner()
        {
            InitializeComponent();
        }
    }
}
