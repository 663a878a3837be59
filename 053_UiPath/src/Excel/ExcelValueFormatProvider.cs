/*
 * An IFormatProvider that also gives a pattern and a display name.
 */
using System;

namespace UiPath.Excel
{
    public interface ExcelValueFormatProvider : IFormatProvider
    {
        string Pattern { get; }

        string DisplayName { get; }
    }
}
