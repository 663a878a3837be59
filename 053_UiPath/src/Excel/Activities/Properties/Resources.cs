/*
 * Inherits resource members so attributes can name them through Resources.
 */
using System.Activities;
using System.Windows;

namespace UiPath.Excel.Activities.Properties
{
	internal class Resources : global::UiPath.Excel.Activities.Properties.UiPath_Excel_Activities
	{
		public Resources()
		{
		}
	}
}
