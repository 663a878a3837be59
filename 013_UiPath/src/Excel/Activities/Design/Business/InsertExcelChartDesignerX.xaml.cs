/*
 * Lets the user pick a chart category and then a chart type within it. The type list starts with
 * the Column category and is refilled, with its first entry selected, on every category change.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Shared;

namespace UiPath.Excel.Activities.Design.Business
{
	public partial class InsertExcelChartDesignerX
	{
		public InsertExcelChartDesignerX()
		{
			InitializeComponent();

			LocalizedComboBox.SetDescriptions<ExcelChartCategory>(ChartCategory);
			SetChartTypes(ExcelChartCategory.Column);
		}


		private void ChartCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedCategoryItem = ChartCategory.SelectedItem as LocalizedEnum;
			var selectedChartCategory = (ExcelChartCategory)selectedCategoryItem.Value;
			SetChartTypes(selectedChartCategory);
		}

		private void SetChartTypes(ExcelChartCategory selectedChartCategory)
		{
			// A category with no entry in the map leaves the type list and its selection as they
			// were.
			if (ExcelChartHelper.ChartTypeByCategoryMap.ContainsKey(selectedChartCategory))
			{
				var charts = ExcelChartHelper.ChartTypeByCategoryMap[selectedChartCategory];
				LocalizedComboBox.SetDescriptions(ChartType, charts);
				ChartType.SelectedIndex = 0;
			}
		}
	}
}
