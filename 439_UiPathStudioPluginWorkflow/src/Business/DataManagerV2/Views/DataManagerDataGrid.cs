using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.Views;

/// <summary>
/// The grid that the data manager's sections list their rows in (the constants' view puts its
/// default value editor in its resources).
/// </summary>
public class DataManagerDataGrid : DataGrid
{
}
