/*
 * Describes a cell's value type and, for dropdown cells, the list of allowed options.
 */
using System;

namespace UiPath.Excel
{
    public class CellTypeWrapper
    {
        public Type CellType { get; set;  }
        public bool IsDropdown { get; set; }
        public string[] DropdownOptions { get; set; }
    }
}
