using System;
using UiPath.Excel.Activities.API.Models;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.API;

/// <summary>
/// Represents the interface for a handle to a workbook.
/// </summary>
public interface IWorkHandle : IDisposable
{
}
