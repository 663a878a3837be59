/*
 * Bit flags that select CV analyses; All covers controls, cells and tables, but not IncludeOCR.
 */
using System;

namespace UiPath.CV
{
    [Flags]
    public enum CvAnalysisType
    {
        None = 0,
        Controls = 1,
        Cells = 2,
        Tables = 4,
        IncludeOCR = 8,

        All = Controls | Cells | Tables
    }
}
