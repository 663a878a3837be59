/*
 * Describes an Excel table: its sheet, address, name, column names and range type, plus derived
 * first-cell and full-name values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    public class ExcelTableMetadata
    {
        public string Worksheet { get; set; }
        public string Address { get; set; }
        public string TableName { get; set; }
        public List<string> Columns { get; set; }
        /// <summary>
        /// Takes the part before the colon, so "A1:C10" gives "A1", "B2" gives "B2", and a null
        /// Address gives null.
        /// </summary>
        public string FirstCell => this.Address?.Split(':').First();
        public string FullRangeName => this.Address.GetRangeFullName(this.Worksheet);
        public ExcelRangeType RangeType { get; set; }
    }
}
