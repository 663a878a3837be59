namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// A filter on a column: a <see cref="BasicFilter"/> or an <see cref="AdvancedFilter"/>.
/// </summary>
public interface IFilter
{
}
